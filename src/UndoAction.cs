/// <summary>
/// The kinds of canvas edit that can be recorded for undo.
/// </summary>
public enum UndoAction
{
	CreateLine,
	CreateObject,
	CreateStamp,
	CreateText,
	CreateFloodfillObject,
	ChangeColorOfObject,
	MoveObject,
	RemoveStamp,
	RemoveText,
	ChangeStamp,
	ChangeText,
	RemoveSymmetryLines
}

using UnityEngine;

/// <summary>
/// A drawing tool that DrawerMain drives: the line, fill, eraser, stamp and text tools and the mandala tools.
/// </summary>
public interface IDrawer
{
	string SortingLayer { get; set; }
	void AppStart();
	void ActivateDrawer();
	void InitObject();
	void ClearObjects();
	void ChangeColor();
	void DrawBegin(Vector3 pos, int sortingOrder);
	void DrawMove(Vector3 pos);
	void DrawEnd();
	void CancelCurrentDrawingAction();
}

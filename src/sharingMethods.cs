/// <summary>
/// Share targets; in SharingLegacy, Email and General open a chooser and the others target one app
/// package.
/// </summary>
public enum sharingMethods
{
	General,
	Facebook,
	Email,
	Twitter,
	Whatsapp,
	Puzzle
}

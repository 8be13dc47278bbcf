public enum DrawingModes
{
	line,
	fill,
	stamp,
	text,
	erase
}

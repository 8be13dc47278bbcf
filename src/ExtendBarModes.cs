public enum ExtendBarModes
{
	line,
	color
}

public enum FontMaterial
{
	Normal,
	Outline
}

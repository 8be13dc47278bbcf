/*
 * Holds a serializable record of one placed text: position, size, z rotation, colour, font, style,
 * content, a non-Latin flag and sorting order.
 */
using UnityEngine;

[System.Serializable]
public class TextSaveObject
{
	public TextSaveObject(float posX, float posY, float width, float height, float rotZ, Color color, string font, string fontStyle, string text, bool isNonLatin, int sortingOrder)
    {
        this.posX = posX;
        this.posY = posY;
        this.width = width;
        this.height = height;
        this.rotZ = rotZ;
        // Colour is stored as one "r/g/b/a" string, so opaque red becomes "1/0/0/1".
        this.color = color.r + "/" + color.g + "/" + color.b + "/" + color.a;
        this.font = font;
        this.fontStyle = fontStyle;
        this.text = text;
        this.isNonLatin = isNonLatin;
        this.sortingOrder = sortingOrder;
    }

    /// <summary>
    /// Leaves every field at its default.
    /// </summary>
    public TextSaveObject() { }

    public float posX;
    public float posY;

    public float width;
    public float height;

    public float rotZ;
    public string color;

    public string font;
    public string fontStyle;

    public string text;
    public bool isNonLatin;

    public int sortingOrder;
}

/*
 * Snapshots a text's previous state for undo: position, container scale and size, z rotation,
 * colour, font, style index, content, non-Latin flag, sorting order and the chosen font button's
 * background image.
 */
using UnityEngine;
using UnityEngine.UI;

public struct TextUndoStackObject
{
    public TextUndoStackObject(Vector3 pPosition, Vector3 pContainerScale, Vector2 pContainerSize, float pPrevRotationZ, Color pPrevColor, string pFont, int pFontStyle, string pText, bool pIsNonLatin, Image pChosenFontMotherBackgroundImage, int pSortingOrder)
    {
        position = pPosition;
        containerScale = pContainerScale;
        containerSize = pContainerSize;
        prevRotationZ = pPrevRotationZ;
        prevColor = pPrevColor;
        font = pFont;
        fontStyle = pFontStyle;
        text = pText;
        // The non-Latin flag is kept as an int: 1 for true, 0 for false.
        isNonLatin = pIsNonLatin ? 1 : 0;
        // The image is kept as a reference to the UI component.
        chosenFontMotherBackgroundImage = pChosenFontMotherBackgroundImage;
        sortingOrder = pSortingOrder;
    }

    public Vector3 position;
    public Vector3 containerScale;
    public Vector2 containerSize;
    public float prevRotationZ;
    public Color prevColor;
    public string font;
    public int fontStyle;
    public string text;
    public int isNonLatin;
    public Image chosenFontMotherBackgroundImage;
    public int sortingOrder;
	
}

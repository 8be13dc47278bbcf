// Stand-in for TextMeshPro: TextMeshProUGUI keeps its values (text, font, style, colour, material); GetParsedText
// strips rich-text tags; GetRenderedValues estimates the text's size from its length and font size;
// TMP_FontAsset answers HasCharacter from the characters it is given. Nothing is drawn.
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    // Not [Flags]: combined styles print as their number, which the app's saved files rely on.
    public enum FontStyles { Normal = 0, Bold = 1, Italic = 2, Underline = 4, LowerCase = 8, UpperCase = 16, SmallCaps = 32, Strikethrough = 64 }

    public class TMP_FontAsset : Object
    {
        // The characters the font holds.
        public string characters = "";
        public bool HasCharacter(char character) => characters.IndexOf(character) >= 0;
    }

    public class TMP_Text : Graphic
    {
        public string text = "";
        public TMP_FontAsset font;
        public Material fontMaterial;
        public FontStyles fontStyle;
        public float fontSize = 36f;
        public bool enableAutoSizing;
        public float outlineWidth;

        public string GetParsedText() => Regex.Replace(text ?? "", "<[^>]*>", "");

        public Vector2 GetRenderedValues()
        {
            string[] lines = GetParsedText().Split('\n');
            return new Vector2(lines.Max(l => l.Length) * fontSize * 0.5f, lines.Length * fontSize);
        }
    }

    public class TextMeshProUGUI : TMP_Text { }
}

// Stand-in for Unity's text types (TextAnchor, TextGenerator); no text is laid out.
namespace UnityEngine
{
    public enum TextAnchor { UpperLeft = 0, MiddleCenter = 4 }

    public class TextGenerator
    {
        // The font size a best-fit text ended with; a Text sets it (no layout here).
        public int fontSizeUsedForBestFit { get; set; }
    }
}

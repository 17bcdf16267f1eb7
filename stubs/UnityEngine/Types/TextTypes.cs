// Stand-in for Unity's text types (TextAnchor, TextGenerator); no text is laid out.
namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class TextGenerator
    {
        // The font size a best-fit text ended with; a Text sets it (no layout here).
        public int fontSizeUsedForBestFit { get; set; }
    }
}

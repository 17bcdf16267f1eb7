/*
 * Shrinks a best-fit Text whose box is far taller than its text. After waiting one frame for best
 * fit to pick a size, it keeps checking: whenever the rect height is at least twice the chosen
 * font size, it sets the height to that font size, waits a frame and reads the rect again.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
[RequireComponent(typeof(Text))]
public class BestFitWithoutCutting : MonoBehaviour
{
    private Text text;

    private void OnEnable()
    {
        StartCoroutine(FixHeight());
    }

    private IEnumerator FixHeight()
    {
        text = GetComponent<Text>();
        yield return null;
        TextGenerator cachedTextGenerator = text.cachedTextGenerator;
        Rect rect = text.rectTransform.rect;
        while (true)
        {
            while (rect.height >= 2 * cachedTextGenerator.fontSizeUsedForBestFit)
            {
                // For example, a height of 100 with a best-fit size of 30 passes the check and the
                // height becomes 30.
                text.rectTransform.sizeDelta = new Vector2(text.rectTransform.sizeDelta.x, cachedTextGenerator.fontSizeUsedForBestFit);
                yield return null;
                rect = text.rectTransform.rect;
            }
            yield return null;
        }
    }
}

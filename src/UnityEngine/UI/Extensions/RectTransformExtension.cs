/*
 * Converts one RectTransform's position into an anchoredPosition in another RectTransform's space
 * by passing through screen coordinates.
 */
using UnityEngine;

namespace UnityEngine.UI.Extensions
{
    public static class RectTransformExtension
    {

        public static Vector2 switchToRectTransform(this RectTransform from, RectTransform to)
        {
            Vector2 localPoint;
            Vector2 fromPivotDerivedOffset = new Vector2(from.rect.width * from.pivot.x + from.rect.xMin, from.rect.height * from.pivot.y + from.rect.yMin);
            // A null camera maps world to screen directly, as in a screen-space overlay canvas.
            Vector2 screenP = RectTransformUtility.WorldToScreenPoint(null, from.position);
            screenP += fromPivotDerivedOffset;
            // A null camera again; localPoint is relative to the target rect's pivot.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(to, screenP, null, out localPoint);
            Vector2 pivotDerivedOffset = new Vector2(to.rect.width * to.pivot.x + to.rect.xMin, to.rect.height * to.pivot.y + to.rect.yMin);
            // The result is offset from the target's current anchoredPosition.
            return to.anchoredPosition + localPoint - pivotDerivedOffset;
        }
    }
}

/*
 * RectTransform helpers: SetRect places a rect transform at the rect's position, relative to its
 * anchors, with the rect's size added to the anchors' span (Rect.zero with stretched anchors fills
 * the parent).
 */
using UnityEngine;

namespace TaldeVik.Utils
{
    public static class RectTransformExtensions
    {
        public static void SetRect(this RectTransform rectTransform, Rect rect)
        {
            rectTransform.anchoredPosition = rect.position;
            rectTransform.sizeDelta = rect.size;
        }

        public static void SetRect(this RectTransform rectTransform, float x, float y, float width, float height)
        {
            rectTransform.SetRect(new Rect(x, y, width, height));
        }
    }
}

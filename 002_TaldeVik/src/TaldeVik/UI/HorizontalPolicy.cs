/*
 * Horizontal IScrollPolicy that answers the scroller's size, position and edge queries on the x
 * axis and drives horizontalNormalizedPosition, where 0 is the list start, so the direction
 * multiplier is 1.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TaldeVik.UI
{
    public class HorizontalPolicy : IScrollPolicy
    {
        private ScrollRect scrollRect;

        public HorizontalPolicy(ScrollRect scrollRect)
        {
            this.scrollRect = scrollRect;
        }

        public float GetSize(Rect rect)
        {
            return rect.width;
        }

        public float GetPos(Vector2 pos)
        {
            return pos.x;
        }

        public bool IsBufferSpaceFirst(Rect cullingRect, Rect contentRect)
        {
            // The culling area starting left of the content means there is free space before the
            // first element.
            return cullingRect.min.x < contentRect.min.x;
        }

        public bool IsBufferSpaceLast(Rect cullingRect, Rect contentRect)
        {
            return cullingRect.max.x > contentRect.max.x;
        }

        public void ResetScroll()
        {
            scrollRect.horizontalNormalizedPosition = 0;
        }

        public void AddScroll(float normalizedValue)
        {
            // Scrollable width is content width minus viewport width in world units, and dividing
            // a delta by it gives a normalized step; for example, 1000 minus 400 gives 600, so a
            // delta of 60 moves the position by 0.1.
            var totalWidth = GetSize(scrollRect.content.GetWorldRect()) - GetSize(scrollRect.viewport.GetWorldRect());
            scrollRect.horizontalNormalizedPosition = Mathf.Clamp(scrollRect.horizontalNormalizedPosition + ScrollDirectionMultiplier * normalizedValue / totalWidth, -Mathf.Epsilon, 1);
        }

        public bool IsAtEnd(Vector2 scroll)
        {
            return scroll.x >= (1 - Mathf.Epsilon);
        }

        public bool IsAtStart(Vector2 scroll)
        {
            return scroll.x <= Mathf.Epsilon;
        }

        public float ScrollDirectionMultiplier => 1;
    }
}

/*
 * Vertical IScrollPolicy that works on the y axis. Unity's vertical normalized position is 1 at
 * the top and 0 at the bottom, so the list start is 1. That is why ResetScroll sets 1 and why the
 * direction multiplier is -1, which makes positive deltas move toward the list's end.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TaldeVik.UI
{
    public class VerticalPolicy : IScrollPolicy
    {
        /// <summary>
        /// Normalized margin: a position within 0.05 of either end counts as being at that end.
        /// </summary>
        private const float edgeBuffer = 0.05f;
        private ScrollRect scrollRect;

        public VerticalPolicy(ScrollRect scrollRect)
        {
            this.scrollRect = scrollRect;
        }

        public float GetSize(Rect rect)
        {
            return rect.height;
        }

        public float GetPos(Vector2 pos)
        {
            return pos.y;
        }

        public bool IsBufferSpaceFirst(Rect cullingRect, Rect contentRect)
        {
            // The top of the culling area lying above the content's top means there is free space
            // before the first element.
            return cullingRect.max.y > contentRect.max.y;
        }

        public bool IsBufferSpaceLast(Rect cullingRect, Rect contentRect)
        {
            return cullingRect.min.y < contentRect.min.y;
        }

        public void ResetScroll()
        {
            scrollRect.verticalNormalizedPosition = 1f;
        }

        public void AddScroll(float normalizedValue)
        {
            var totalHeight = GetSize(scrollRect.content.GetWorldRect()) - GetSize(scrollRect.viewport.GetWorldRect());
            scrollRect.verticalNormalizedPosition = Mathf.Clamp(scrollRect.verticalNormalizedPosition + ScrollDirectionMultiplier * normalizedValue / totalHeight, 0, 1);
        }

        public bool IsAtEnd(Vector2 scroll)
        {
            // Content shorter than the viewport cannot scroll, so it counts as being both at the
            // end and at the start.
            return scroll.y < edgeBuffer || GetSize(scrollRect.content.GetWorldRect()) < GetSize(scrollRect.viewport.GetWorldRect());
        }

        public bool IsAtStart(Vector2 scroll)
        {
            return scroll.y > 1 - edgeBuffer || GetSize(scrollRect.content.GetWorldRect()) < GetSize(scrollRect.viewport.GetWorldRect());
        }

        public float ScrollDirectionMultiplier => -1f;
    }
}

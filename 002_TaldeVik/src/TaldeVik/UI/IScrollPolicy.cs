/*
 * The scroll axis of a ScrollRect (HorizontalPolicy, VerticalPolicy): sizes and positions along it, whether
 * there is room for an element before the first or after the last, the scroll's ends, and moving it.
 */
using UnityEngine;

namespace TaldeVik.UI
{
    public interface IScrollPolicy
    {
        float ScrollDirectionMultiplier { get; }
        float GetSize(Rect rect);
        float GetPos(Vector2 pos);
        bool IsBufferSpaceFirst(Rect cullingRect, Rect contentRect);
        bool IsBufferSpaceLast(Rect cullingRect, Rect contentRect);
        void ResetScroll();
        void AddScroll(float normalizedValue);
        bool IsAtEnd(Vector2 scroll);
        bool IsAtStart(Vector2 scroll);
    }
}

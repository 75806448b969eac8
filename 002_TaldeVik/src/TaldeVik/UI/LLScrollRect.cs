/*
 * Discards scroll events whose delta exceeds swipeSpeedThreshold on either axis, inverts the
 * vertical delta and zeroes the delta on any axis this ScrollRect does not scroll.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TaldeVik.UI
{
//Is a wrapper around Scroll Rect to capture values set for Inspector, Like Swipe Speed Threshold 
    public class LLScrollRect : ScrollRect
    {
        [SerializeField] private float swipeSpeedThreshold = 3;

        public override void OnScroll(PointerEventData data)
        {
            if(Mathf.Abs(data.scrollDelta.x)> swipeSpeedThreshold || Mathf.Abs(data.scrollDelta.y)> swipeSpeedThreshold)
                return;
            
            float xFactor = 1;
            float yFactor = 1;
            yFactor = -1;
            if (horizontal && !vertical)
                yFactor = 0;

            if (vertical && !horizontal)
                xFactor = 0;
            
            // Example: a vertical-only rect turns (0.5, 2) into (0, -2). With threshold 3, a delta
            // of (4, 0) never reaches this line.
            data.scrollDelta = new Vector2(xFactor*data.scrollDelta.x, yFactor*data.scrollDelta.y);
            base.OnScroll(data);
        }
    }
}

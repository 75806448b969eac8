/*
 * An element a scroll list shows: a pooled row whose RectTransform the scroll parents, places and culls.
 */
using UnityEngine;

namespace TaldeVik.UI
{
    public interface IScrollElement
    {
        RectTransform RectTransform { get; }
    }
}

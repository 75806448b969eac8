/*
 * Zenject signals for the scroll list: one clears it, one refreshes it with a list builder, and
 * one announces the spawned element range, whose min and max are inclusive data indices.
 */
using UnityEngine;
using Zenject;

namespace TaldeVik.UI
{
    public class ClearScrollListSignal : Signal<ClearScrollListSignal>
    {
    }

    public class RefreshScrollListSignal : Signal<RefreshScrollListSignal, IScrollListBuilder>
    {
    }

    public class ScrollRangeUpdatedSignal : Signal<ScrollRangeUpdatedSignal, ElementRange>
    {
    }

    public class ElementRange
    {
        public int min;
        public int max;

        public override string ToString()
        {
            return min + "," + max;
        }
    }
}

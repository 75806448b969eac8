/*
 * List helpers of the snapping scrolls: ClosestIndex finds the snap point nearest a scroll position
 * (-1 for an empty list).
 */
using System.Collections.Generic;
using UnityEngine;

namespace TaldeVik.UI
{
    public static class ListExtensions
    {
        public static int ClosestIndex(this List<float> list, float value)
        {
            var closest = -1;
            var closestDistance = float.MaxValue;
            for (var i = 0; i < list.Count; i++)
            {
                var distance = Mathf.Abs(list[i] - value);
                if (distance < closestDistance)
                {
                    closest = i;
                    closestDistance = distance;
                }
            }

            return closest;
        }
    }
}

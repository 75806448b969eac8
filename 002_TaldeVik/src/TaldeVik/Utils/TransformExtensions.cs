/*
 * Transform helpers: Reset puts a transform back at its parent's origin, unrotated and at unit
 * scale (used after reparenting a new object).
 */
using UnityEngine;

namespace TaldeVik.Utils
{
    public static class TransformExtensions
    {
        public static void Reset(this Transform transform)
        {
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            transform.localScale = Vector3.one;
        }
    }
}

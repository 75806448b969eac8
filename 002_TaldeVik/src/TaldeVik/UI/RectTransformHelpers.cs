/*
 * Extension that turns a RectTransform into a world-space Rect: the bottom-left world corner, with
 * the transform's rotation undone, is the origin, and the size is the local rect scaled by
 * lossyScale.
 */
using UnityEngine;

namespace TaldeVik.UI
{
    public static class RectTransformHelpers
    {
        public static Rect GetWorldRect(this RectTransform rectTransform)
        {
            Quaternion rotation = rectTransform.rotation;
            Vector3[] fourCornersArray = new Vector3[4];
            rectTransform.GetWorldCorners(fourCornersArray);
            Vector3 result = Matrix4x4.Rotate(rotation).inverse.MultiplyPoint3x4(fourCornersArray[0]);

            Vector2 size = new Vector2(rectTransform.rect.size.x * rectTransform.lossyScale.x, rectTransform.rect.size.y * rectTransform.lossyScale.y);
            return new Rect(result, size);
        }
    }
}

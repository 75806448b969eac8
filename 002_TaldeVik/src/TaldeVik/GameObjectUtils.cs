/*
 * GameObject helpers: SetActiveSafely skips a missing object and an unchanged state; SetTexture
 * puts a downloaded texture on a customization item's material.
 */
using AssetBundleDynamicCustomization;
using UnityEngine;

namespace TaldeVik
{
    public static class GameObjectUtils
    {
        public static void SetActiveSafely(this GameObject gameObject, bool isActive)
        {
            if (gameObject != null && gameObject.activeSelf != isActive)
            {
                gameObject.SetActive(isActive);
            }
        }

        public static void SetTexture(CustomizationItem customizationItem, Texture texture)
        {
            if (customizationItem != null && customizationItem.Mat != null)
            {
                customizationItem.Mat.mainTexture = texture;
            }
        }
    }
}

/*
 * Image helpers: SetSprite shows a sprite on the image.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TaldeVik
{
    public static class ImageExtensions
    {
        public static void SetSprite(this Image image, Sprite sprite)
        {
            image.sprite = sprite;
        }
    }
}

/*
 * Shows a downloaded texture on a RawImage, using the serialized reference or, when that field is
 * null, the RawImage on the same GameObject.
 */
using UnityEngine;
using UnityEngine.UI;
namespace TaldeVik.Core
{
    public class URLImage : URLImageBase
    {
        [SerializeField]
        private RawImage rawImage = null;
        public RawImage RawImage
        {
            get
            {
                rawImage = rawImage ?? GetComponent<RawImage>();
                return rawImage;
            }
        }
        protected override void SetTexture(Texture2D texture)
        {
            RawImage.texture = texture;
        }
    }
}

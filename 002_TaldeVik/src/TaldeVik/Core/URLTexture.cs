/*
 * Shows a downloaded image by assigning the texture passed to SetTexture to the main texture of
 * the assigned renderer's shared material.
 */
using TaldeVik.Core;
using Sirenix.OdinInspector;
using UnityEngine;

namespace TaldeVik.Core
{
    public class URLTexture : URLImageBase
    {
        [Required("A renderer is nessessary for this component.")]
        [SerializeField] private Renderer textureRenderer;

        protected override void SetTexture(Texture2D texture)
        {
            textureRenderer.sharedMaterial.mainTexture = texture;
        }
    }
}

/*
 * Applies a received Material or Texture to the required Renderer.
 */
using UnityEngine;

namespace TaldeVik.Customization
{
	[RequireComponent (typeof(Renderer))]
	public class RendererEntity : MonoEntity, IReceiver<Material>, IReceiver<Texture>
	{
		public void Receive (Material item)
		{
			SetMaterial (item);
		}

		public void Receive (Texture item)
		{
			SetTexture (item);
		}
	
		private void SetTexture (Texture texture)
		{
			// This changes sharedMaterial, so the texture reaches every renderer that uses that
			// material. SetMaterial assigns material, which affects only this renderer.
			GetComponent<Renderer> ().sharedMaterial.mainTexture = texture;
		}
	
		private void SetMaterial (Material material)
		{
			GetComponent<Renderer> ().material = material;
		}
	}
}

/*
 * Lets an Image receive a material or a sprite through the IReceiver interfaces. A null value is
 * ignored, so the current material or sprite stays. RequireComponent ensures the Image exists when
 * GetComponent runs.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TaldeVik.Customization
{
	[RequireComponent(typeof(Image))]
	public class ImageEntity : MonoEntity, IReceiver<Material>, IReceiver<Sprite>
	{
        /// <summary>
        /// Recieves the Material and sets it
        /// </summary>
        /// <param name="item">Material.</param>
		public void Receive(Material item)
		{
            if (item != null)
            {
                GetComponent<Image>().material = item;
            }
		}
        /// <summary>
        /// Recieves the sprite and sets it.
        /// </summary>
        /// <param name="item">Sprite.</param>
		public void Receive (Sprite item)
		{
            if (item != null)
            {
                GetComponent<Image>().sprite = item;
            }
		}
	}
}

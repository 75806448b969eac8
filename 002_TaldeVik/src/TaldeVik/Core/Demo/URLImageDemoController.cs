/*
 * Wires two buttons to a set of URLImage components: one loads each url into the image at the same
 * position, and the other resets every image to its default.
 */
using TaldeVik;
using UnityEngine;
using UnityEngine.UI;

namespace TaldeVik.Core.Demo
{
    public class URLImageDemoController : MonoBehaviour
    {
        [SerializeField] private Button LoadImagesButton;
        [SerializeField] private Button ClearCacheButton;
        [SerializeField] private URLImage[] images;
        [SerializeField] private string[] urls;

        private void Start()
        {
            LoadImagesButton.onClick.AddListener(LoadImages);
            ClearCacheButton.onClick.AddListener(Clear);
        }

        void LoadImages()
        {
            // Stops at the shorter array, so extra images or extra urls are left untouched; for
            // example, 3 images and 5 urls load only the first 3.
            for (int i = 0; i < images.Length && i < urls.Length; ++i)
            {
                images[i].SetImage(urls[i]);
            }
        }

        void Clear()
        {
            foreach (var image in images)
            {
                image.SetToDefaultImage();
            }
        }
    }
}

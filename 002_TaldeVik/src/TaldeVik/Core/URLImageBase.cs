/*
 * Loads a texture from a URL through URLImageRepository and hands it to the subclass through
 * SetTexture, reporting progress through one notifier shared by every download. Each SetImage call
 * disposes the previous download subscription and texture reference before starting a new one. The
 * received reference is stored so that SetToDefaultImage or OnDestroy can release it later.
 */
using System;
using UnityEngine;
using Sirenix.OdinInspector;
using UniRx;

namespace TaldeVik.Core
{
    public abstract class URLImageBase : MonoBehaviour, IURLImage
    {
        protected abstract void SetTexture(Texture2D texture);

        [SerializeField]
        private Texture defaultTexture = null;

        [SerializeField]
        private string pathOrUrl = string.Empty;

        private readonly ScheduledNotifier<float> progressNotifier = new ScheduledNotifier<float>();

        private IDisposable downloadDisposable;
        private IDisposable textureDisposable;

        public ScheduledNotifier<float> GetProgressNotifier()
        {
            return progressNotifier;
        }

        public void SetImage(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                Debug.LogError("[URLImageBase] url is null or empty.");
                return;
            }

            UrlValidator.ValidateUrlUseCdn(url);

            pathOrUrl = url;
            downloadDisposable?.Dispose();
            textureDisposable?.Dispose();

            // Cleared before subscribing so that a failed download leaves no reference to the old
            // texture.
            textureDisposable = null;
            downloadDisposable = URLImageRepository.GetOrDownloadImage(url, progressNotifier)
                .CatchIgnore((WWWErrorException ex) =>
                {
                    Debug.LogError(string.Format("[URLImage] Failed to load image: {0}\n{1}", url, ex.RawErrorMessage));
                })
                .Do(textureRef => textureDisposable = textureRef)
                .Select(textureRef => textureRef.Texture)
                .TakeUntilDestroy(this)
                .Subscribe(SetTexture);
        }

        public void SetToDefaultImage()
        {
            textureDisposable?.Dispose();
            textureDisposable = null;
            // The as cast yields null when the default texture is not a Texture2D, so SetTexture
            // then receives null.
            SetTexture(defaultTexture as Texture2D);
        }

        private void OnDestroy()
        {
            downloadDisposable?.Dispose();
            textureDisposable?.Dispose();
        }

        /// <summary>
        /// Inspector button that reloads the serialized pathOrUrl, or shows the default image when
        /// it is empty.
        /// </summary>
        [Button]
         private void SetCurrentUrlAsImage()
         {
            if (!string.IsNullOrEmpty(pathOrUrl))
             {
                 this.SetImage(pathOrUrl);
             }
             else
             {
                 this.SetToDefaultImage();
             }
         }
    }
}

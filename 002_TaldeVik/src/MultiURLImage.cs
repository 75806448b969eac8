/*
 * URLImage variant that can be pointed at new images repeatedly. The loader is built once in Awake
 * and reused: each SetImage shows it again, and a finished load for the current path fades it out
 * and runs an optional callback.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class MultiURLImage : URLImage 
{	
    private CanvasGroup _canvasGroup;
    private Coroutine _fadeCoroutine = null;
    public void SetImagedLoadedCallback(System.Action<WWW> callback)
    {
        this._onImageLoadedCallback = callback;
    }
    private System.Action<WWW> _onImageLoadedCallback = null;

	void Awake()
	{
		InitLoader();
		// The loader stays hidden and transparent until the first SetImage call.
		LoadingEffect.SetActive(false);
        _canvasGroup = LoadingEffect.GetComponentInChildren<CanvasGroup>();
        _canvasGroup.alpha = 0.0f;
        _onImageLoadedCallback = null;
	}

	void OnEnable()
	{
	}
	
	public override void SetImage(string pathOrURL_init)
    {
        // Stops a fade left over from the previous image so it cannot hide the loader for this
        // one.
        if (_fadeCoroutine != null)
        {
            StopCoroutine(_fadeCoroutine);
            _fadeCoroutine = null;
        }
        _canvasGroup.alpha = 1.0f;//make sure the previous image loading fade effect (if any was in progress) is reset
        this.ImageHasBeenSet = false;
        LoadingEffect.SetActive(true);
        if (!string.IsNullOrEmpty(pathOrURL_init))
		{
			PathOrURL = pathOrURL_init;
			URLImagesManager.SetImage(PathOrURL, this);			
		}
		else {
			ImageHasBeenSet = true;
		}	
	}

    public override void SetLoadedImage(WWW www)
    {
        // A response for any path other than the latest SetImage is not applied, so a slow earlier
        // download cannot replace a newer image; a failed stale response is dropped from the
        // cache.
        if (www.url == PathOrURL)
        {
            base.SetLoadedImage(www);

            if (this.ImageHasBeenSet)
            {
                this.ImageLoadedCallback(www);
            }
        }
        else if (!string.IsNullOrEmpty(www.error))
        {
            URLImagesManager.RemoveLoadedImage(www.url);
        }
    }

    void ImageLoadedCallback(WWW www)
    {
        if (this._onImageLoadedCallback != null)
        {
            this._onImageLoadedCallback(www);
        }

        // StartCoroutine cannot run on an inactive object, so the fade is skipped and the loader
        // stays shown.
        if (gameObject.activeInHierarchy)
            _fadeCoroutine = StartCoroutine(FadeCanvasGroup(FADE_TIME));
    }

    IEnumerator FadeCanvasGroup(float fadeTime)
    {
        float startTime = Time.realtimeSinceStartup;

        while (Time.realtimeSinceStartup < startTime + fadeTime)
        {
            float lerp = (Time.realtimeSinceStartup - startTime) / fadeTime;

            _canvasGroup.alpha = 1 - lerp;

            yield return null;            
        }

        // Deactivated rather than destroyed so that the next SetImage can reuse it.
        LoadingEffect.SetActive(false);
    }
	
}

/*
 * Displays a texture loaded from a path or URL on this object's RawImage or Image, with a spinner
 * shown while it waits. SetImage hands the path to URLImagesManager. SetLoadedImage applies the
 * texture or a fallback and sets imageHasBeenSet. When the object is enabled before an image
 * arrives, a coroutine creates the spinner, polls that flag each frame, and fades and destroys the
 * spinner once it is set.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.IO;

public class URLImage : Coroutiner
{
    protected const float FADE_TIME = 0.5f;   

    [SerializeField]
	private bool changeLoaderSize;

	[SerializeField]
    [Tooltip("If setLoaderSize is true, use these values for loader's x/y scale")]
	private Vector2 spinnerSize;
    
    [SerializeField]
    private Texture2D defaultTexture;
		
	[SerializeField]
	private string pathOrURL = string.Empty;
	protected string PathOrURL { get { return pathOrURL; } set { pathOrURL = value; } }

    [SerializeField]
    private bool showLoading = true;

    private bool imageHasBeenSet;
    /// <summary>
    /// Once true, the spinner coroutine stops waiting and fades the loader out.
    /// </summary>
    protected bool ImageHasBeenSet { get { return imageHasBeenSet; } set { imageHasBeenSet = value; } }

	private GameObject loadingEffect;
	protected GameObject LoadingEffect { get { return loadingEffect; } private set {} }

	void OnEnable()
	{
        // Starts the spinner only while an image is still pending; re-enabling after a load shows
        // nothing.
        if (showLoading && !imageHasBeenSet)
        {            
            StartPersistentCoroutine(LoadingEffectCoroutine(), "LoadingEffect");
        }
	}

    public virtual void SetImage(string pathOrURL_init)
    {		
		// An empty path counts as done: nothing is downloaded and the spinner is removed at once.
		if (!string.IsNullOrEmpty(pathOrURL_init)) {
            pathOrURL = pathOrURL_init;
            URLImagesManager.SetImage(pathOrURL, this);
        } 
        else {
			imageHasBeenSet = true;
			Destroy(loadingEffect);
		}
    }

    public virtual void SetLoadedImage(WWW www)
    {
		Texture2D texture = null;
		
		RawImage rawImage = GetComponent<RawImage>();
		
		bool removeImageFromLoaded = false;
		bool resetImage = true;

		// A failed download shows defaultTexture, or black if none is set, and removes the cached
		// entry so a later request downloads again.
		if (!string.IsNullOrEmpty(www.error)) {
			Debug.LogError(string.Format("   ----   {0}\nAttempted URL: {1}\n", www.error, www.url));
            removeImageFromLoaded = true;
            resetImage = false;
            imageHasBeenSet = true;
			texture = defaultTexture != null ? defaultTexture : Texture2D.blackTexture;
		} else {
            texture = www.texture;
            // An 8x8 texture is what a non-image answer yields: it is treated as a failed load,
            // black is shown and the entry is dropped without retrying.
            if (texture.width == 8 && texture.height == 8)
            {
                texture = Texture2D.blackTexture;
                removeImageFromLoaded = true;
                resetImage = false;
                imageHasBeenSet = true;
            }
		}

		if (rawImage != null) {		
			// Clamp keeps border pixels from wrapping to the opposite edge when sampled.
			texture.wrapMode = TextureWrapMode.Clamp;
			rawImage.texture = texture;
		} else {
			Image image = GetComponent<Image>();
			if (image != null) {
				Rect rect = new Rect(0,0, texture.width, texture.height);
				// Builds a sprite over the whole texture with its pivot at the bottom-left corner,
				// using the Image's pixelsPerUnit.
				image.overrideSprite = Sprite.Create(texture, rect, Vector2.zero, image.pixelsPerUnit);
			} else {
				Debug.LogError("Could not find image for object: " + gameObject.name);
			}
		}
		
		if (!removeImageFromLoaded) {
		    // A good load or a failed download marks the image as set, which ends the spinner coroutine.
		    imageHasBeenSet = true;
		} else {
			URLImagesManager.RemoveLoadedImage(www.url);
            if (resetImage)
            {
                SetImage(www.url);
            }
		}
    }

    IEnumerator LoadingEffectCoroutine() 
    {
		// Skips creating a spinner when an image was already set before the object was enabled.
		if (!imageHasBeenSet) {
			InitLoader();
		}

        do
        {
            if (imageHasBeenSet) break;
            yield return null;
        } while (true);
        
        if (loadingEffect != null)
        {
        	// The loader may already be gone if an empty SetImage destroyed it.
        	StartPersistentCoroutine(FadeCanvasGroup(FADE_TIME, loadingEffect));
        }
    }

    IEnumerator FadeCanvasGroup(float fadeTime, GameObject loadingEffect)
    {
        CanvasGroup canvasGroup = loadingEffect.GetComponentInChildren<CanvasGroup>();

        float startTime = Time.realtimeSinceStartup;

        while (Time.realtimeSinceStartup < startTime + fadeTime)
        {
            float lerp = (Time.realtimeSinceStartup - startTime) / fadeTime;

            canvasGroup.alpha = 1f - lerp;

            yield return null;            
        }
        
        // After the fade the spinner is destroyed; InitLoader builds a new one on a later call,
        // since its null check is true for a destroyed object.
        Destroy(loadingEffect);
    }

	protected void InitLoader() 
	{
        // The spinner's parent is the RawImage if present, otherwise the Image.
        MaskableGraphic targetGraphic = GetComponent<RawImage>();
        if (targetGraphic == null)
        {
            targetGraphic = GetComponent<Image>();
        }

        if (loadingEffect == null) {
            GameObject loaderPrefab = Instantiate(Resources.Load("Prefabs/UI/URLImageLoader", typeof(GameObject))) as GameObject;
            // The spinner is the prefab's first child; it is moved under the target graphic, and
            // the emptied root is destroyed at the end.
            loadingEffect = loaderPrefab.transform.GetChild(0).gameObject;

            RectTransform rectTransform = loadingEffect.GetComponent<RectTransform>();
            //reset the new spinner's values as if it was any normal UI prefab
            rectTransform.SetParent(targetGraphic.rectTransform);
            rectTransform.localPosition = Vector3.zero;
            rectTransform.localScale = Vector3.one; 
            rectTransform.localRotation = Quaternion.identity;
            // Zero offsets stretch the spinner over the target graphic.
            rectTransform.offsetMax = rectTransform.offsetMin = Vector2.zero;

            if (changeLoaderSize)
            {	                
                // The z scale becomes 0 because only x and y are given.
                Vector3 loaderScale = new Vector3(spinnerSize.x, spinnerSize.y);
                
                loadingEffect.transform.localScale = loaderScale;
            }

            Destroy(loaderPrefab);
        }
	}	

}

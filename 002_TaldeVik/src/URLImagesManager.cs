/*
 * Shares image downloads among URLImage objects through static tables. Each URL key moves through
 * stages: queued in urlsToLoad, downloading in loadingImages, then cached in loadedImages.
 * spritesToAdd queues cached results waiting to be handed to images. SetImage puts a request into
 * whichever stage its key has reached. One instance, the first to Start, runs the coroutine that
 * advances the stages each frame, and later instances destroy themselves. Keys are normalized by
 * FormatPathForKey.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TaldeVik.Core;

public class URLImagesManager : Coroutiner
{
    /// <summary>
    /// Requests not yet started, listing every image waiting on each key.
    /// </summary>
    private static Dictionary<string, List<URLImage>> urlsToLoad = new Dictionary<string, List<URLImage>>();	
    private static Dictionary<string, Pair<WWW, List<URLImage>>> loadingImages = new Dictionary<string, Pair<WWW, List<URLImage>>>();	
    private static Dictionary<string, WWW> loadedImages = new Dictionary<string, WWW>();	
	private static List<Pair<WWW, URLImage>> spritesToAdd = new List<Pair<WWW, URLImage>>();
	
    public static URLImagesManager instance { get; private set; }

    #region CoroutineProgram
    void Start()
    {
        // Later copies remove their whole GameObject, so only one coroutine drives the static
        // tables.
        if (URLImagesManager.instance == null) {
            URLImagesManager.instance = this;
            StartPersistentCoroutine(SetLoadedImagesCoroutine(), "SetLoadedImages");
        } else {
            DestroyImmediate(gameObject);
        }
    }
    #endregion

    #region Public Methods
    public static void SetImage(string pathOrURL, URLImage urlImage)
    {		
	    string key = FormatPathForKey(pathOrURL);		
	    if (loadedImages.ContainsKey(key))
	    {		    
			spritesToAdd.Add(new Pair<WWW, URLImage>(loadedImages[key], urlImage));
	    }
	    else if (loadingImages.ContainsKey(key))
	    {		    
		    loadingImages[key].second.Add(urlImage);
	    }
	    else if (urlsToLoad.ContainsKey(key))
	    {		    
		    urlsToLoad[key].Add(urlImage);
	    }
	    else
	    {   	    
		    List<URLImage> urlImages = new List<URLImage>();
		    urlImages.Add(urlImage);
		    urlsToLoad.Add(key, urlImages);
	    }
	}

	public static IEnumerator SetLoadedImagesCoroutine() 
	{
        while (true)
	    {			       

			//Start loading up to two images from urlsToLoad
			for (int i = 0; i < 2; i++) 
		    {
				if (urlsToLoad.Count != 0)
		        {			
						
					string url = (new List<string>(urlsToLoad.Keys))[0];
					loadingImages.Add(url,new Pair<WWW,List<URLImage>>(new WWW(url),urlsToLoad[url]));					       		    
					urlsToLoad.Remove(url);								
		        }
			}
		    
			
		    //Initialize a list to track which progresses were finished in this frame
			Dictionary<string, bool> justFinishedLoading = new Dictionary<string, bool>(); 
			
			//Add any progress whose loading has finished to spritesToAdd
			//Track which urls were in progress
			foreach(string url in loadingImages.Keys)
			{
				Pair<WWW, List<URLImage>> progress = loadingImages[url];
			    if (progress.first.isDone)
			    {                                                  
			    	for (int urlIndex = progress.second.Count - 1; urlIndex >= 0; urlIndex--) {
						// Destroyed images compare equal to null under Unity's rules, and they are
						// dropped instead of receiving a result.
						if (progress.second[urlIndex] == null) {
							progress.second.RemoveAt(urlIndex);
						} else {
							spritesToAdd.Add(new Pair<WWW, URLImage>(progress.first, progress.second[urlIndex]));
						}
					}												
					// True if at least one live image wanted this URL; a download nobody still
					// wants is disposed below rather than cached.
					justFinishedLoading.Add(url, progress.second.Count != 0);
			    }				
			}

 			//Add successes to the list of loadedSprites; Remove urls from the list of progresses, regardless of success or failure
			foreach (string justFinishedLoadingURL in justFinishedLoading.Keys)
			{
				if (justFinishedLoading[justFinishedLoadingURL])
				{
					loadedImages.Add(justFinishedLoadingURL, loadingImages[justFinishedLoadingURL].first);
				}
				else
				{
					loadingImages[justFinishedLoadingURL].first.Dispose();
				}
				// Done in this second loop because changing loadingImages while enumerating its
				// keys above would throw.
				loadingImages.Remove(justFinishedLoadingURL);
			}
			
			 //Update one sprite per frame
			if (spritesToAdd.Count > 0)
			{
				// Handling one entry per frame spreads image updates; for example, three images
				// waiting on one URL are served over three frames.
				Pair<WWW, URLImage> newPair = spritesToAdd[0];
				newPair.second.SetImage(newPair.first.url);
			    spritesToAdd.RemoveAt(0);
			}
			            
            yield return null;
	        
	    }
    }
    #endregion

    #region Clearing
    public static void ClearPrecachedImages()
    {
        // Queued entries in urlsToLoad are kept and still start downloading on later frames.
        foreach (Pair<WWW, List<URLImage>> curPair in loadingImages.Values)
        {
            curPair.first.Dispose();
        }

        foreach (WWW curLoadedSprite in loadedImages.Values)
        {
            curLoadedSprite.Dispose();
        }

        foreach (Pair<WWW, URLImage> curSpritesToAdd in spritesToAdd)
        {
            curSpritesToAdd.first.Dispose();
        }

        loadingImages.Clear();
        loadedImages.Clear();
        spritesToAdd.Clear();
    }
    #endregion

    #region OnDestroy
    public void OnDestroy()
    {
        // A duplicate destroyed in Start also reaches here; this check keeps it from clearing the
        // real instance.
        if (URLImagesManager.instance == this)
        {
            URLImagesManager.instance = null;
        }        
    }
    #endregion

    public static string FormatPathForKey(string path)
    {
        if (path == null) {      
            return null;
        }

		path = PathUtils.GetContentUriFromPath(path);

		// Web URLs keep forward slashes, while local paths get backslashes on Windows before
		// parsing.
		if (!path.StartsWith("https://") && !path.StartsWith("http://")) {
			if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor) {
				path = path.Replace('/', '\\');
			}
		}
        
        // AbsoluteUri gives System.Uri's normalized spelling, so equivalent paths share a key; a
        // relative path that System.Uri cannot parse throws UriFormatException.
        return new System.Uri(path).AbsoluteUri;
    }    

    public static void RemoveLoadedImage(string imageKey)
    {
	    string formattedImageKey = FormatPathForKey(imageKey);
	    
        // Only the cache is touched: queued or downloading entries for the key stay, and the
        // removed WWW is not disposed here.
        if (formattedImageKey != null)
        {            
            loadedImages.Remove(formattedImageKey);
        }
    }
}

using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Provides methods for getting assets for live suite
/// </summary>
public class SuiteLoader : MonoBehaviour
{
    private const string EmptySuiteRigPath = "Suite_Rigs/empty";
    [SerializeField]
    private bool loadMainMenuAssetBundle;
    private bool calledOnce;
    private static SuiteLoader instance = null;
    public static event Action<AssetBundleReferencer> newAssetBundleDownloaded;
    CoroutineQueue queue;
    List<GameObject> loadedSuites;

    /// <summary>
    /// Every scene unload drops all loaded asset bundles along with their loaded objects, so
    /// nothing loaded here outlives the scene that was unloaded.
    /// </summary>
    void SceneUnloaded(Scene scene)
    {
        AssetBundleManager.UnloadAll(true);
    }

    void OnDestroy()
    {
        SceneManager.sceneUnloaded -= SceneUnloaded;
        // Mirrors the subscribe condition in Start, so the handler is removed only where it could
        // have been added.
        if (loadMainMenuAssetBundle && TaldeVikScenes.IsActiveScene("MainMenu"))
            MainMenuDataManager.instance.Unsubscribe("mainMenuGames", LoadMainMenuSuite);
    }

    void Awake()
    {
        loadedSuites = new List<GameObject>();
        SceneManager.sceneUnloaded += SceneUnloaded;
    }

    public static SuiteLoader Instance
    {
        get { return instance; }
    }

    // Use this for initialization
    void Start()
    {
        // The instance is set in Start, not Awake, so other scripts reading Instance during their
        // own Awake still see null.
        instance = this;
        queue = new CoroutineQueue(this);
        // The loop starts before anything is enqueued; later loads rely on it already running.
        queue.StartLoop();
        // Load the main menu assets
        if (loadMainMenuAssetBundle && TaldeVikScenes.IsActiveScene("MainMenu"))
            MainMenuDataManager.instance.Subscribe("mainMenuGames", LoadMainMenuSuite);
    }

    void LoadMainMenuSuite(SolveTor.Database database)
    {
        // The database can publish "mainMenuGames" more than once; this flag makes the main-menu
        // suite load at most once per component.
        if (!calledOnce)
        {
            calledOnce = true;
            var mainMenuDatabase = (SolveTor.MainMenuDatabase)database;
            if (mainMenuDatabase.applicationSettings.unity_assets != null)
                queue.EnqueueAction(LoadMainMenuSuiteCoroutine(mainMenuDatabase.applicationSettings.unity_assets));
        }
    }

    IEnumerator LoadMainMenuSuiteCoroutine(SolveTor.AssetBundleMetadata[] assetBundles)
    {
        // Unsubscribing happens only after Load has run, and calledOnce blocks repeat calls
        // meanwhile.
        yield return StartCoroutine(Load(assetBundles));
        MainMenuDataManager.instance.Unsubscribe("mainMenuGames", LoadMainMenuSuite);
    }

    /// <summary>
    /// Given an array of metadata representing asset bundles, download and instantiate the corresponding asset bundle
    /// Note:The string tag for name is reuired for proper functioning.
    /// </summary>
    /// <param name="assetBundlesMetadatas">this is an array containing the asset bundle metadata, eg: file location and type</param>
    /// <param name="callback">This is the callback function which will be invoked once the asset bundle is loaded</param>
    /// <returns>The coroutine</returns>
    public IEnumerator Load(SolveTor.AssetBundleMetadata[] assetBundlesMetadatas, Action<GameObject> callback = null, string povID = "")
    {
        // Load only sets up the rig and queues downloads; the asset bundles finish later on the
        // queue, after this coroutine has ended.
        GameObject suiteRig = null;
        if (assetBundlesMetadatas != null)
        {
            // A rig whose name is povID plus Unity's "(Clone)" suffix is reused and nothing is
            // downloaded again. With the default empty povID, any rig already loaded matches.
            foreach (GameObject loadedSuite in loadedSuites)
            {
                if (povID == "" || loadedSuite.name == povID + "(Clone)")
                {
                    suiteRig = loadedSuite;
                    if (callback != null)
                        callback(suiteRig);
                    yield break;
                }
            }

            // Only these five asset types go into the suite rig; window assets go through
            // LoadWindow instead.
            foreach (SolveTor.AssetBundleMetadata assetBundlesMetadata in assetBundlesMetadatas)
            {
                if (assetBundlesMetadata.asset_bundle.GetAssetType() == SolveTor.AssetBundleMetadata.AssetType.venueAsset ||
                    assetBundlesMetadata.asset_bundle.GetAssetType() == SolveTor.AssetBundleMetadata.AssetType.animationAsset ||
                    assetBundlesMetadata.asset_bundle.GetAssetType() == SolveTor.AssetBundleMetadata.AssetType.customAsset ||
                    assetBundlesMetadata.asset_bundle.GetAssetType() == SolveTor.AssetBundleMetadata.AssetType.soundsAsset ||
                    assetBundlesMetadata.asset_bundle.GetAssetType() == SolveTor.AssetBundleMetadata.AssetType.fixedAsset)
                {
                    // The rig prefab is chosen from the first matching entry's sport and type;
                    // later entries reuse that same rig.
                    if (suiteRig == null)
                    {
                        string sport = assetBundlesMetadata.sport.ToLower();
                        string type = assetBundlesMetadata.type.ToLower();
                        suiteRig = AddSuiteRig(povID, callback, sport, type);
                    }

                    queue.EnqueueAction(DownloadAndInstantiateAssetBundle(assetBundlesMetadata, suiteRig));
                }
            }
        }
        // An empty or null metadata array, or one with no matching type, falls back to the empty
        // rig, so the callback still gets an object.
        if (suiteRig == null)
        {
            suiteRig = AddSuiteRig(povID, callback); //default add suite rig, probably will show as an empty area
            Debug.Log("Defaulting to Empty Suite");
        }
    }

    /// <summary>
    /// Prefab path is "Suite_Rigs/{sport}_{type}", for example "Suite_Rigs/football_suite"; if
    /// either part is null the empty rig is used.
    /// </summary>
    GameObject AddSuiteRig(string povID, Action<GameObject> callback, string sport = null, string type = null)
    {
        string suiteRigString = EmptySuiteRigPath;
        if (sport != null && type != null)
            suiteRigString = string.Format("Suite_Rigs/{0}_{1}", sport, type);
        GameObject suiteRigObject = Resources.Load(suiteRigString) as GameObject;
        // The name is set on the prefab before Instantiate so the clone carries it; Unity then
        // adds "(Clone)", which is why the lookup in Load appends that suffix.
        if (!string.IsNullOrEmpty(povID))
            suiteRigObject.name = povID;
        suiteRigObject = Instantiate(suiteRigObject, Vector3.zero, Quaternion.identity);

        // The rig is recorded before the callback runs, so a Load call made from inside the
        // callback already finds it.
        loadedSuites.Add(suiteRigObject);
        if (callback != null)
            callback(suiteRigObject);
        return suiteRigObject;
    }

    /// <summary>
    /// This is used only for the Window in the live suite, the final solution has to figure out the window type and depending on that use the corresponding prefab
    /// </summary>
    /// <param name="assetBundlesMetadatas">this is an array containing the asset bundle metadata, eg: file location and type</param>
    /// <param name="suiteRig">This is the suite rig for the corresponding POV</param>
    /// <param name="callback">This is the callback function which will be invoked once the asset bundle is loaded</param>
    /// <returns>Coroutine</returns>
    public IEnumerator LoadWindow(SolveTor.AssetBundleMetadata[] assetBundlesMetadatas, GameObject suiteRig, Action<GameObject> callback = null)
    {
        if (assetBundlesMetadatas != null)
        {
            foreach (SolveTor.AssetBundleMetadata assetBundlesMetadata in assetBundlesMetadatas)
            {
                if (assetBundlesMetadata.asset_bundle.GetAssetType() == SolveTor.AssetBundleMetadata.AssetType.windowAsset)
                {
                    queue.EnqueueAction(DownloadAndInstantiateAssetBundle(assetBundlesMetadata, suiteRig));
                    queue.StartLoop();
                }
            }
        }
        else
        {
            Debug.Log("No window in this POV");
        }
        yield break;
    }


    /// <summary>
    /// The download enumerator is stepped by hand, one frame per MoveNext, and not yielded as a
    /// nested coroutine. It is driven only in this coroutine's frames.
    /// </summary>
    private IEnumerator DownloadAndInstantiateAssetBundle(SolveTor.AssetBundleMetadata assetBundle, GameObject rigObject)
    {
        // Wait for the assetBundle to download
        IEnumerator downloader = AssetBundleManager.DownloadAssetBundleCoroutine(assetBundle);
        while (downloader.MoveNext())
        {
            yield return null;
        }

        AssetBundle suiteAssetBundle = AssetBundleManager.GetAssetBundle(assetBundle);
        if (suiteAssetBundle == null)
        {
            yield break;
        }
        AssetBundleRequest aBRequest;
        // The asset inside the bundle must have the same name as the metadata entry, as the Load
        // summary notes.
        aBRequest = suiteAssetBundle.LoadAssetAsync(assetBundle.name, typeof(GameObject));

        while (!aBRequest.isDone)
        {
            yield return null;
        }

        // Loading the asset
        GameObject assetGameObject = aBRequest.asset as GameObject;
        assetGameObject = Instantiate(assetGameObject);
        POVStadiumView rig = rigObject.GetComponent<POVStadiumView>();
        bool useFixedPin = assetBundle.asset_bundle.GetAssetType() == SolveTor.AssetBundleMetadata.AssetType.fixedAsset;
        // Fixed assets attach to the rig's fixedObjectsPin, everything else to suitePin; the rig
        // must carry a POVStadiumView.
        assetGameObject.transform.parent = useFixedPin ? rig.fixedObjectsPin : rig.suitePin.transform;
        // The local transform is reset after parenting so the asset sits exactly on the pin.
        assetGameObject.transform.localPosition = Vector3.zero;
        assetGameObject.transform.localRotation = Quaternion.identity;
        assetGameObject.transform.localScale = Vector3.one;

        // The broadcast and the animation setup are queued behind whatever is already pending, so
        // they run after the current work item.
        queue.EnqueueAction(BroadcastNewReferenceCoroutine(assetGameObject.transform));
        // Setup animations for the asset bundle
        if (assetGameObject != null)
        {
            queue.EnqueueAction(new AssetBundleAnimation().SetupAnimations(assetGameObject));
        }
    }

    IEnumerator BroadcastNewReferenceCoroutine(Transform target)
    {
        if(newAssetBundleDownloaded != null)
        {
            int counter = 0;
            // The counter is shared by the whole recursive walk, so yields are counted across the
            // hierarchy, not per level.
            Func<int> iterateCounter = () => { 
                counter++; 
                return counter; 
            };
            yield return BroadcastNewReferenceCoroutine(target, iterateCounter);            
        } 
    }

    IEnumerator BroadcastNewReferenceCoroutine(Transform target, Func<int> iterateCounter)
    {
        int counter = iterateCounter();
        // The walk yields one frame every 20 transforms visited, which spreads large hierarchies
        // across frames: 100 transforms take 5 frames.
        if (counter % 20 == 0)
            yield return null;
        AssetBundleReferencer referencer = target.GetComponent<AssetBundleReferencer>();
        // The event is re-checked only at the top level, so unsubscribing every handler mid-walk
        // would leave it null here.
        if (referencer != null)
            newAssetBundleDownloaded(referencer);
        foreach (Transform childTransform in target)
        {
            yield return BroadcastNewReferenceCoroutine(childTransform, iterateCounter);
        }
    }
}

/*
 * Downloads asset bundles, keeps them keyed by their metadata key, and loads named assets from
 * them. A download puts an AssetBundleRef into the shared dictionary before fetching, so progress
 * and error queries and later requests for the same key find it. The ref receives the bundle on
 * success or isError on failure. DownloadAssetBundle runs the work on a coroutine queue that
 * CancelAllDownloads resets, while the observable form runs it directly. Unloading the scene named
 * "Taldevik" unloads every bundle not marked persistent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UniRx;
using TaldeVik.Configuration;
using SolveTor;

public static class AssetBundleManager
{
    /// <summary>
    /// One entry per key. assetBundle stays null until the download succeeds, progress runs from 0
    /// to 1, and isPersistent keeps the bundle through UnloadAll(false).
    /// </summary>
    private class AssetBundleRef
    {
        public AssetBundle assetBundle;
        public AssetBundleMetadata assetBundleMetadata;
        public int version;
        public string url;
        public float progress;
        public bool isError;
        public bool isPersistent;

        public AssetBundleRef(AssetBundleMetadata assetBundleMetadata, bool persistent = false)
        {
            this.assetBundleMetadata = assetBundleMetadata;
            url = assetBundleMetadata.url;
            version = assetBundleMetadata.asset_bundle.version;
            progress = 0;
            isError = false;
            isPersistent = assetBundleMetadata.isPersistent;
        }
    }

    private static CoroutineQueue queue;

    /// <summary>
    /// Entries exist from the start of a download, so a null bundle means the bundle is still in
    /// flight, has failed, or has been unloaded.
    /// </summary>
    private static Dictionary<string, AssetBundleRef> dictAssetBundleRefs;

    static AssetBundleManager()
    {
        dictAssetBundleRefs = new Dictionary<string, AssetBundleRef>();
        queue = new CoroutineQueue("AssetBundleManagerCoroutiner");
        queue.StartLoop();
        // The handler is registered once, for the life of the application. When the "Taldevik"
        // scene unloads it calls UnloadAll(false).
        SceneManager.sceneUnloaded += SceneManagerOnSceneUnloaded;
    }

    private static void SceneManagerOnSceneUnloaded(Scene scene)
    {
        if (scene.name == "Taldevik")
        {
            UnloadAll();
        }
    }

    public static AssetBundle GetAssetBundle(AssetBundleMetadata assetBundleMetadata)
    {
        var key = assetBundleMetadata.key;

        // Returns null both for unknown keys and for entries that are still downloading or have
        // failed.
        if (dictAssetBundleRefs.TryGetValue(key, out var abRefObj))
        {
            return abRefObj.assetBundle;
        }

        return null;
    }

    public static float GetProgress(AssetBundleMetadata.AssetBundle[] assetBundles)
    {
        // An empty set reads as fully loaded, so a caller with nothing to load sees 1 rather than
        // a division by zero.
        if (assetBundles.Length == 0)
        {
            return 1;
        }

        // The result is the mean of the per-bundle progress, and unknown bundles count as 0. For
        // example, bundles at 0.5 and 1 plus one unknown bundle give 1.5 / 3 = 0.5.
        return assetBundles.Sum(GetProgress) / assetBundles.Length;
    }

    public static float GetProgress(AssetBundleMetadata[] assetBundleMetadatas)
    {
        return GetProgress(assetBundleMetadatas.Select(metadata => metadata.asset_bundle).ToArray());
    }

    public static float GetProgress(AssetBundleMetadata assetBundleMetadata)
    {
        var key = assetBundleMetadata.key;
        if (dictAssetBundleRefs.ContainsKey(key))
        {
            return dictAssetBundleRefs[key].progress;
        }

        return 0;
    }

    public static float GetProgress(AssetBundleMetadata.AssetBundle assetBundle)
    {
        // The dictionary is scanned linearly with == and the first match wins. With no match
        // FirstOrDefault yields a default pair whose Value is null, so the method returns 0.
        var keyValuePair = dictAssetBundleRefs.FirstOrDefault(pair => pair.Value.assetBundleMetadata.asset_bundle == assetBundle);

        if (keyValuePair.Value != null)
        {
            return keyValuePair.Value.progress;
        }

        return 0;
    }

    public static bool GetIsError(AssetBundleMetadata.AssetBundle assetBundle)
    {
        // Found by its key, as the download stores it: a menu refreshed since then holds another
        // copy of the same bundle.
        AssetBundleRef abRefObj;
        return dictAssetBundleRefs.TryGetValue(new AssetBundleMetadata(assetBundle).key, out abRefObj) && abRefObj.isError;
    }

    public static bool GetIsError(AssetBundleMetadata.AssetBundle[] assetBundles)
    {
        if (assetBundles.Length == 0)
        {
            return false;
        }

        // A single failed bundle marks the whole set as failed, and an empty set reports no error.
        return assetBundles.Any(GetIsError);
    }

    public static bool GetIsError(AssetBundleMetadata[] assetBundleMetadatas)
    {
        return GetIsError(assetBundleMetadatas.Select(metadata => metadata.asset_bundle).ToArray());
    }

    public static bool GetIsError(AssetBundleMetadata assetBundleMetadata)
    {
        return GetIsError(assetBundleMetadata.asset_bundle);
    }

    private static IEnumerator DownloadAssetBundleFromLocal(string url, AssetBundleMetadata assetBundleMetadata,
        string keyName)
    {
        var abRef = new AssetBundleRef(assetBundleMetadata);
        // The entry is added before the first yield so that requests for the same key wait on it
        // instead of starting a second download. Add throws if the key is already present.
        dictAssetBundleRefs.Add(keyName, abRef);

        // The version is passed so that a cached copy with the same version is loaded from the
        // cache instead of the network.
        using (var www = WWW.LoadFromCacheOrDownload(url, assetBundleMetadata.asset_bundle.version))
        {
            yield return www;
            while (!www.isDone)
            {
                abRef.progress = www.progress;
                yield return null;
            }

            // Check if there's an error
            if (www.error != null)
            {
                abRef.isError = true;
                Debug.LogError("WWW error for url:" + url + "\n" + www.error);
            }
            else
            {
                abRef.assetBundle = www.assetBundle;
                // The indexer set re-adds the entry if something removed it while the download
                // ran.
                dictAssetBundleRefs[keyName] = abRef;
                abRef.progress = 1;
            }
        }
    }

    private static IEnumerator DownloadAssetBundleFromWeb(string url, AssetBundleMetadata assetBundleMetadata,
        string keyName)
    {
        var abRef = new AssetBundleRef(assetBundleMetadata);
        dictAssetBundleRefs.Add(keyName, abRef);

        // A CRC of 0 makes Unity skip the checksum check.
        using (var www = UnityWebRequest.GetAssetBundle(url, (uint) assetBundleMetadata.asset_bundle.version, 0))
        {
            www.Send();

            bool connected = Application.internetReachability != NetworkReachability.NotReachable;

            // The loop also stops as soon as the device reports no reachability, and that case is
            // treated as a failure below.
            while (!www.isDone && connected == true)
            {
                connected = Application.internetReachability != NetworkReachability.NotReachable;
                // update the progress amount
                abRef.progress = www.downloadProgress;
                yield return null;
            }
            if (www.isNetworkError || www.isHttpError || !connected)
            {
                //Error during downloadProgress, log on stack
                www.Abort();
                Debug.LogError("Error while downloading the asset bundle: " + www.error + "\n" + url);
                // The entry stays with isError set, so later requests for this key return at once
                // without retrying until Unload or UnloadAll removes it.
                abRef.isError = true;
                yield return null;
            }
            else
            {
                // get the asset loaded and store it in the manager's data structure
                var assetHandler = (DownloadHandlerAssetBundle) www.downloadHandler;
                abRef.assetBundle = assetHandler.assetBundle;
                dictAssetBundleRefs[keyName] = abRef;
                abRef.progress = 1;
                yield return null;
            }
        } // eventually, www should clean up its resources, but it doesn't hurt to be explicit about it
    }

    public static IEnumerator DownloadAssetBundleCoroutine(AssetBundleMetadata assetBundleMetadata)
    {
        var keyName = assetBundleMetadata.key;

        // Only the first request for a key downloads, and the others take the waiting branch
        // below.
        if (!dictAssetBundleRefs.ContainsKey(keyName))
        {
            // The Unity cache must be ready before LoadFromCacheOrDownload or a versioned
            // GetAssetBundle can use it.
            while (!Caching.ready)
            {
                yield return null;
            }

            var url = assetBundleMetadata.url;

            IEnumerator downloader;
            if (ConfigurationManager.BuildConfiguration.DataSourceMode == DataSourceMode.localFile)
            {
                downloader = DownloadAssetBundleFromLocal(url, assetBundleMetadata, keyName);
            }
            else
            {
                downloader = DownloadAssetBundleFromWeb(url, assetBundleMetadata, keyName);
            }

            // Pumping by hand passes each inner yield, including the WWW object, up to whatever
            // drives this enumerator.
            while (downloader.MoveNext())
            {
                yield return downloader.Current;
            }
        }
        else
        {
            // The wait ends on success, on failure, or when the entry has been removed, for
            // example by UnloadAll.
            while (dictAssetBundleRefs.TryGetValue(keyName, out var pendingRef) && pendingRef.assetBundle == null && !pendingRef.isError)
            {
                yield return null;
            }
        }

        yield return null;
    }

    /// <summary>
    /// Removing the entry makes the next request for this key download again. allObjects is passed
    /// to AssetBundle.Unload and decides whether assets already loaded from it are destroyed too.
    /// </summary>
    public static void Unload(AssetBundleMetadata assetBundleMetadata, bool allObjects)
    {
        var key = assetBundleMetadata.key;

        if (dictAssetBundleRefs.TryGetValue(key, out var abRefObj))
        {
            if (abRefObj.assetBundle != null)
            {
                abRefObj.assetBundle.Unload(allObjects);
            }
            abRefObj.assetBundle = null;
            dictAssetBundleRefs.Remove(key);
        }
    }

    public static void UnloadAll(bool allObjects = false)
    {
        // Bundles not marked persistent are always unloaded with Unload(true), and persistent ones
        // only when allObjects is true. Entries without a bundle are logged here and left for
        // CleanDictionnary.
        foreach (var keyValuePair in dictAssetBundleRefs)
        {
            var abRefObj = keyValuePair.Value;

            if (abRefObj == null || abRefObj.assetBundle == null)
            {
                Debug.LogError("Failed to unload an assetbundle because it does not exist");
                continue;
            }

            if (allObjects || !abRefObj.isPersistent)
            {
                abRefObj.assetBundle.Unload(true);
                abRefObj.assetBundle = null;
            }
        }

        // Removes every entry with a null bundle, whether it was just unloaded, had failed, or was
        // still downloading. With allObjects false, a persistent loaded bundle therefore survives
        // while all other entries go.
        CleanDictionnary();

        if (allObjects)
        {
            dictAssetBundleRefs.Clear();
        }

        // Restarting the queue drops any queued DownloadAssetBundle jobs.
        CancelAllDownloads();
    }

    static void CleanDictionnary()
    {
        // The keys are copied with ToArray first, because removing entries while enumerating the
        // dictionary would throw.
        var toClean = dictAssetBundleRefs.Where(pair => pair.Value.assetBundle == null).Select((pair, i) => pair.Key).ToArray();

        foreach (var key in toClean)
        {
            dictAssetBundleRefs.Remove(key);
        }
    }

    static public void CancelAllDownloads()
    {
        // Stop, cancel, then restart, so the queue is empty and again accepts new work.
        queue.StopLoop();
        queue.CancelAll();
        queue.StartLoop();
    }

    public static void DownloadAssetBundle<T>(AssetBundleMetadata assetBundle,
        Action<AssetBundleRequest> callback = null, string assetName = null, Action errorCallback = null) where T : UnityEngine.Object
    {
        // Runs in queue order with other queued downloads and is dropped if CancelAllDownloads
        // runs first.
        queue.EnqueueAction(StartDownloadAssetBundleCoroutine<T>(assetBundle, callback, assetName, errorCallback));
    }

    public static void DownloadAssetBundle(AssetBundleMetadata assetBundle, Type T, Action<AssetBundleRequest> callback = null, string assetName = null, Action errorCallback = null)
    {
        queue.EnqueueAction(StartDownloadAssetBundleCoroutine(assetBundle, T, callback, assetName, errorCallback));
    }

    public static IObservable<AssetBundleRequest> DownloadAssetBundleAsObservable<T>(AssetBundleMetadata assetBundle, string assetName = null, Action errorCallback = null) where T : UnityEngine.Object
    {
        return DownloadAssetBundleAsObservable(assetBundle, typeof(T), assetName, errorCallback);
    }

    public static IObservable<AssetBundleRequest> DownloadAssetBundleAsObservable(AssetBundleMetadata assetBundle, Type T, string assetName = null, Action errorCallback = null)
    {
        // Starts when subscribed, bypassing the queue, and emits one request and then completes. A
        // caller-supplied errorCallback replaces the OnError call, so a failure then ends with no
        // terminal notification. Notifications are moved to the main thread.
        return Observable.FromCoroutine<AssetBundleRequest>(observer =>
        {
            return StartDownloadAssetBundleCoroutine(assetBundle, T, (req) =>
            {
                observer.OnNext(req);
                observer.OnCompleted();
            }, assetName, errorCallback ?? (Action)(() => observer.OnError(new Exception("Failed Loading the asset bundle."))));
        }).ObserveOnMainThread();
    }

    /// <param name="assetName">Name of the asset to load</param>
    private static IEnumerator StartDownloadAssetBundleCoroutine<T>(AssetBundleMetadata assetBundle, Action<AssetBundleRequest> callback, string assetName, Action errorCallback)
        where T : UnityEngine.Object
    {
        return StartDownloadAssetBundleCoroutine(assetBundle, typeof(T), callback, assetName, errorCallback);
    }

    /// <param name="assetName">Name of the asset to load</param>
    private static IEnumerator StartDownloadAssetBundleCoroutine(AssetBundleMetadata assetBundle, Type T, Action<AssetBundleRequest> callback, string assetName, Action errorCallback)
    {
        // An empty name means download only: the callback receives null instead of a load request.
        string name = assetName ?? assetBundle.name;
        var downloader = DownloadAssetBundleCoroutine(assetBundle);

        // Each step yields null rather than the inner value, so the wait advances one frame per
        // step.
        while (downloader.MoveNext())
        {
            yield return null;
        }

        if (GetIsError(assetBundle))
        {
            if (errorCallback != null)
            {
                // Exceptions from callbacks are caught so they do not escape the coroutine. They
                // are reported to Bugsnag under a fixed message, and the original exception is
                // written to the console.
                try
                {
                    errorCallback();
                } catch (Exception e)
                {
                    Bugsnag.Notify(new Exception("Failed Loading the asset bundle."));
                    Console.WriteLine(e);
                }

            }
        }
        else if (String.IsNullOrEmpty(name))
        {
            if (callback != null)
            {
                try
                {
                    callback(null);
                } catch (Exception e)
                {
                    Bugsnag.Notify(new Exception("Failed Loading the asset bundle."));
                    Console.WriteLine(e);
                }

            }
        }
        else
        {
            Debug.Log("[AssetBundle] Loading: " + assetBundle);

            var assetBundleObj = GetAssetBundle(assetBundle);

            // The asset is loaded asynchronously as type T, and the request is polled once per
            // frame until it finishes.
            var aBRequest = assetBundleObj.LoadAssetAsync(assetName ?? assetBundle.name, T);

            while (!aBRequest.isDone)
            {
                yield return null;
            }

            if (callback != null)
            {
                try
                {
                    callback(aBRequest);
                } catch (Exception e)
                {
                    Bugsnag.Notify(new Exception("Failed Loading the asset bundle."));
                    Console.WriteLine(e);
                }
            }
        }
    }
}

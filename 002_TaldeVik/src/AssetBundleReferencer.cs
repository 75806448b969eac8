/*
 * Maps bundle names to asset arrays set in the inspector. The first lookup of a name does a linear
 * scan of the list, and repeated lookups are served from a dictionary.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A class to hold a key->list pair. The key quick references the desired data.
/// In this case we are referencing a bundle name and its list of assets.
/// </summary>
public class AssetBundleReferencer : MonoBehaviour
{
    [SerializeField] private List<AssetBundleReference> references;
    /// <summary>
    /// Keeps a result for every key ever queried, misses included as null, so later edits to
    /// references are not seen for keys already looked up.
    /// </summary>
    private Dictionary<string, UnityEngine.Object[]> cachedReferences = new Dictionary<string, UnityEngine.Object[]>();

    /// <summary>
    /// Looks up the assets of a bundle and caches the result after the first query.
    /// </summary>
    /// <param name="key">Name of the asset bundle.</param>
    public bool TryGetReference(string key, out UnityEngine.Object[] returnedValue)
    {
        // A cached null still counts as a hit, so an unknown key is scanned once and then returns
        // false without rescanning; a null key throws here.
        if (cachedReferences.ContainsKey(key))
            returnedValue = cachedReferences[key];
        else
        {
            // This is the actual work of this function. Everything
            // above is just caching the result. So it only has to run once per key.
            UnityEngine.Object[] value = null;
            for (int i = 0; i < references.Count; i++)
            {
                // The first match wins, so a duplicate key later in the list is never returned.
                if (references[i].key == key)
                {
                    value = references[i].references;
                    break;
                }
            }

            cachedReferences[key] = value;
            returnedValue = value;
        }

        // False for an unknown key, and also for a listed key whose references array is null.
        return returnedValue != null;
    }

    /// <summary>
    /// This is the Key->Value class that makes the foundation of this class.
    /// </summary>
    [Serializable]
    public class AssetBundleReference
    {
        // The name of the bundle.
        public string key;

        // The assets of the bundle.
        public UnityEngine.Object[] references;
    }
}

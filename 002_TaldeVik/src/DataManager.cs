using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// Handles checking for all used DataManagers are ready before continuing
/// </summary>
public abstract class DataManager : Coroutiner
{
    /// <summary>
    /// Cached "database-id|address" pairs
    /// </summary>
    protected Dictionary<string, string[]> cachedIDArrays = new Dictionary<string, string[]>();

    /// <summary>
    /// List of element IDs (Address + control ID) that are currently loaded and ready to use
    /// </summary>
    protected List<string> loadedElementIDs = new List<string>();

    /// <summary>
    /// A dictionary lookup for delegates to be triggered based on the content of the database element
    /// </summary>
    protected Dictionary<string, Action<SolveTor.Database>> delegates = new Dictionary<string, Action<SolveTor.Database>>();
    protected Dictionary<string, Action<SolveTor.GameLiveDatabase>> liveDelegates = new Dictionary<string, Action<SolveTor.GameLiveDatabase>>();

    public abstract SolveTor.Database database { get; set; }

    public abstract bool destroyOnSceneLoad { get; }

    protected abstract Type databaseType { get; }

    public string databaseID
    {
        get
        {
            return database.databaseID;
        }
    }

    /// <summary>
    /// Adds a callback to be called when this object has a given set of game elements available
    /// </summary>
    public void Subscribe(string address, Action<SolveTor.Database> callback)
    {
        if (!delegates.ContainsKey(address))
        {
            delegates[address] = null;
        }

        delegates[address] += callback;

        string[] elements;
        // Subscribe stores IDs prefixed with this databaseID; HandleElementLoaded caches
        // unprefixed IDs for keys it meets first, and whichever runs first decides the cached
        // form.
        if (!cachedIDArrays.TryGetValue(address, out elements))
        {
            elements = address.Split(',');

            for (int i = 0; i < elements.Length; i++)
            {
                elements[i] = this.databaseID + "|" + elements[i];
            }

            cachedIDArrays.Add(address, elements);
        }

        // A subscriber whose elements are already loaded is called at once instead of waiting for
        // the next update.
        if (AllElementsLoaded(elements))
        {
            callback(database);
        }
    }

    /// <summary>
    /// Removes a callback for this object
    /// </summary>
    public void Unsubscribe(string address, Action<SolveTor.Database> callback)
    {
        if (delegates.ContainsKey(address))
        {
            delegates[address] -= callback;

            if (delegates[address] == null)
            {
                delegates.Remove(address);

                if (cachedIDArrays.ContainsKey(address))
                {
                    cachedIDArrays.Remove(address);
                }
            }
        }
    }

    /// <summary>
    /// Adds a callback to be called when this object has a given set of game elements available
    /// </summary>
    public void SubscribeLive(string address, Action<SolveTor.GameLiveDatabase> callback)
    {
        if (!liveDelegates.ContainsKey(address))
        {
            liveDelegates[address] = null;
        }

        liveDelegates[address] += callback;

        string[] elements;
        if (!cachedIDArrays.TryGetValue(address, out elements))
        {
            // Live addresses are cached without the database prefix, unlike Subscribe.
            elements = address.Split(',');

            cachedIDArrays.Add(address, elements);
        }

    }

    /// <summary>
    /// Removes a callback for this object
    /// </summary>
    public void UnsubscribeLive(string address, Action<SolveTor.GameLiveDatabase> callback)
    {
        if (liveDelegates.ContainsKey(address))
        {
            liveDelegates[address] -= callback;

            if (liveDelegates[address] == null)
            {
                liveDelegates.Remove(address);

                if (cachedIDArrays.ContainsKey(address))
                {
                    cachedIDArrays.Remove(address);
                }
            }
        }
    }

    /// <summary>
    /// Updates the local database manager with a current version from a given portion of the database
    /// </summary>
    public void UpdateElement(SolveTor.DynamicDatabaseElement element, Action callback = null)
    {
        ReplaceChildElement(element);
        HandleElementLoaded(element);

        if (callback != null)
        {
            callback();
        }
    }

    public static string ConvertContentPathToAbsolute(string relativeContentPath)
    {
        string androidContentPathRoot = "/sdcard/Oculus/TaldeVik";

        return Path.Combine(androidContentPathRoot, relativeContentPath);
    }

    /// <summary>
    /// Writes the Database object to a local file
    /// </summary>
    public void Serialize(string path)
    {
        File.WriteAllText(path, JsonConvert.SerializeObject(database));
    }

    /// <summary>
    /// Loads the Database object from a local file
    /// </summary>
    public void Deserialize(string path)
    {
        database = (SolveTor.Database)JsonConvert.DeserializeObject(File.ReadAllText(path), database.GetType());
    }

    protected bool AllElementsLoaded(string[] ids)
    {
        bool[] elementLoaded = new bool[ids.Length];

        for (int i = 0; i < ids.Length; i++)
        {
            int index = i;
            string id = ids[index];

            foreach (string key in loadedElementIDs)
            {
                // Matching is by substring, so a loaded parent address satisfies any ID that
                // contains it.
                if (id.Contains(key))
                {
                    elementLoaded[index] = true;
                    break;
                }
            }
        }

        bool allElementsLoaded = true;

        // An empty ID list counts as all loaded.
        foreach (bool elementLoadState in elementLoaded)
        {
            if (!elementLoadState)
            {
                allElementsLoaded = false;
                break;
            }
        }

        return allElementsLoaded;
    }

    /// <summary>
    /// Adds the element's addressm strips previous versions of the same element, add new element, and call callbacks
    /// </summary>
    protected void HandleElementLoaded(SolveTor.DynamicDatabaseElement newElement)
    {
        // Add newly loaded element to database
        {
            ReplaceChildElement(newElement);
        }

        // Remove previous elements of the same address
        for (int i = loadedElementIDs.Count - 1; i >= 0; i--)
        {
            // Drops older entries whose ID contains the new address, so child entries are replaced
            // together with their parent.
            if (loadedElementIDs[i].Contains(newElement.address))
            {
                loadedElementIDs.RemoveAt(i);
            }
        }

        // Add newly loaded element
        loadedElementIDs.Add(newElement.address);

        // Call any applicable delegates if this manager has the needed content available
        foreach (string key in new List<string>(delegates.Keys))
        {
            if (!delegates.ContainsKey(key))
            {
                continue;
            }

            bool isOnList = false;
            // Check if the new element is one of the required elements
            string[] elements;
            if (!cachedIDArrays.TryGetValue(key, out elements))
            {
                elements = key.Split(',');
                cachedIDArrays.Add(key, elements);
            }

            foreach (string elementID in elements)
            {
                if (elementID.Contains(newElement.address))
                {
                    isOnList = true;
                    break;
                }
            }

            // If it is one of the required elements the delegate may be ready to be called
            if (isOnList && AllElementsLoaded(elements))
            {
                delegates[key](database);
            }
        }
    }

    /// <summary>
    /// Puts the element within the database
    /// </summary>
    protected void ReplaceChildElement(SolveTor.DynamicDatabaseElement newElement)
    {
        // An element whose address is the database ID replaces the whole database rather than one
        // child.
        if (newElement.address == databaseID)
        {
            database = (SolveTor.Database)newElement;
        }
        else
        {
            database.ReplaceChildElement(newElement);
        }
    }
}

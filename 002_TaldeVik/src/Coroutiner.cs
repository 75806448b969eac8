using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class Coroutiner : MonoBehaviour
{
    private float lastTime;
    protected float realDeltaTime { get; private set; }

    private bool coroutinerInitialized;

    /// <summary>
    /// Will continue to execute even after the scene has unloaded once it starts (even between scene loads)
    /// </summary>
    public void StartPersistentCoroutine(IEnumerator coroutine)
    {
        this.coroutines.Add(coroutine);
    }

    /// <summary>
    /// For persistent coroutine that have a unique reference (mutexID) that can be killed if
    /// the same, unique id is called to start
    /// </summary>
    public bool StartPersistentCoroutine(IEnumerator coroutine, string mutexID)
    {
        bool replaced = false;
        justAddedMutexIDs.Add(mutexID);
        if (mutexCoroutines.ContainsKey(mutexID))
        {
            mutexCoroutines.Remove(mutexID);
            replaced = true;
        }

        mutexCoroutines.Add(mutexID, new MutexCoroutine(coroutine));
        return replaced;
    }

    class MutexCoroutine
    {
        public IEnumerator coroutine;

        public MutexCoroutine(IEnumerator coroutine)
        {
            this.coroutine = coroutine;
        }
    }

    private Dictionary<string, MutexCoroutine> mutexCoroutines = new Dictionary<string, MutexCoroutine>();
    private List<string> mutexCoroutineKeys = new List<string>();
    
    private List<IEnumerator> coroutines = new List<IEnumerator>();
    private List<string> justAddedMutexIDs = new List<string>();

    protected virtual void Update()
    {
        if (!coroutinerInitialized)
        {
            lastTime = Time.realtimeSinceStartup;
            coroutinerInitialized = true;
        }
        realDeltaTime = (Time.realtimeSinceStartup - lastTime);
        lastTime = Time.realtimeSinceStartup;

        // the main object update, handles all coroutines
        for (int i = coroutines.Count - 1; i >= 0; i--)
        {
           if (!coroutines[i].MoveNext()) {
               coroutines.RemoveAt(i);
           }
        }

        // Mutex coroutines
        mutexCoroutineKeys.Clear();
        foreach (var key in mutexCoroutines.Keys)
        {
            mutexCoroutineKeys.Add(key);
        }

        for (int i = mutexCoroutineKeys.Count - 1; i >= 0; i--)
        {
            var mutexCoroutineKey = mutexCoroutineKeys[i];
            if (!mutexCoroutines[mutexCoroutineKey].coroutine.MoveNext())
            {
                if (!justAddedMutexIDs.Contains(mutexCoroutineKey))
                {
                    mutexCoroutines.Remove(mutexCoroutineKey);
                }
            }
            justAddedMutexIDs.Clear();
        }
    }
}

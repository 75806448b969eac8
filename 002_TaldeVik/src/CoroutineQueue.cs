/*
 * Runs queued coroutines one after another on a persistent GameObject of its own (named by the
 * caller), e.g. AssetBundleManager's downloads. StartLoop starts taking actions off the queue,
 * StopLoop stops after the running one, CancelAll empties the queue.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CoroutineQueue
{
    private class Runner : MonoBehaviour
    {
    }

    private readonly MonoBehaviour owner;
    private readonly Queue<IEnumerator> actions = new Queue<IEnumerator>();
    private Coroutine loop;
    private bool running;

    public CoroutineQueue(string name)
    {
        var gameObject = new GameObject(name);
        Object.DontDestroyOnLoad(gameObject);
        owner = gameObject.AddComponent<Runner>();
    }

    /// <summary>A queue whose coroutines run on the given behaviour (they stop with it).</summary>
    public CoroutineQueue(MonoBehaviour owner)
    {
        this.owner = owner;
    }

    public void EnqueueAction(IEnumerator action)
    {
        actions.Enqueue(action);
    }

    public void StartLoop()
    {
        if (running)
            return;
        running = true;
        loop = owner.StartCoroutine(Process());
    }

    public void StopLoop()
    {
        running = false;
        if (loop != null)
            owner.StopCoroutine(loop);
        loop = null;
    }

    public void CancelAll()
    {
        actions.Clear();
    }

    private IEnumerator Process()
    {
        while (running)
        {
            if (actions.Count > 0)
                yield return owner.StartCoroutine(actions.Dequeue());
            else
                yield return null;
        }
    }
}

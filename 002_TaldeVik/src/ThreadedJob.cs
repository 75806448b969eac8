/*
 * A piece of work run on a thread of its own (DeserializeJob parses JSON this way): Start runs
 * ThreadFunction on a new thread; a coroutine waits for it with WaitFor. An exception thrown by
 * the work is logged, as Unity logs a thread's exceptions, and the job still ends.
 */
using System;
using System.Collections;
using System.Threading;
using UnityEngine;

public abstract class ThreadedJob
{
    private readonly object handle = new object();
    private bool isDone;

    public bool IsDone
    {
        get
        {
            lock (handle)
            {
                return isDone;
            }
        }
        private set
        {
            lock (handle)
            {
                isDone = value;
            }
        }
    }

    public virtual void Start()
    {
        var thread = new Thread(Run);
        thread.IsBackground = true;
        thread.Start();
    }

    protected abstract void ThreadFunction();

    public IEnumerator WaitFor()
    {
        while (!IsDone)
        {
            yield return null;
        }
    }

    private void Run()
    {
        try
        {
            ThreadFunction();
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
        finally
        {
            IsDone = true;
        }
    }
}

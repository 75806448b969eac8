// Stand-ins for Unity's coroutine and yield instruction types; a Coroutine keeps a stack of nested
// IEnumerators and EngineLoop resumes it once a frame when what it waits for is done.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        readonly IEnumerator first;
        object waitingFor;
        float resumeAt;
        bool running;
        internal string MethodName;
        internal bool Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            first = routine;
            if (routine == null) Done = true;
            else stack.Push(routine);
        }

        internal bool Started(IEnumerator routine)
        {
            return ReferenceEquals(first, routine);
        }

        internal void Stop()
        {
            Done = true;
            stack.Clear();
            owner.coroutines.Remove(this);
            owner.invokes.Remove(this);
        }

        bool Waiting()
        {
            if (waitingFor == null) return false;
            if (waitingFor is WaitForSeconds) return Time.time < resumeAt - 1e-5f;
            var co = waitingFor as Coroutine;
            if (co != null) return !co.Done;
            var op = waitingFor as AsyncOperation;
            if (op != null) return !op.isDone;
            return false;
        }

        internal void Step()
        {
            if (Done || running || Waiting()) return;
            waitingFor = null;
            running = true;
            try
            {
                while (stack.Count > 0)
                {
                    var top = stack.Peek();
                    bool more;
                    try
                    {
                        more = top.MoveNext();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                        Stop();
                        return;
                    }
                    if (Done) return;
                    if (!more)
                    {
                        stack.Pop();
                        continue;
                    }
                    var current = top.Current;
                    var nested = current as IEnumerator;
                    if (nested != null)
                    {
                        stack.Push(nested);
                        continue;
                    }
                    if (current is WaitForSeconds) resumeAt = Time.time + ((WaitForSeconds)current).seconds;
                    waitingFor = current;
                    return;
                }
                Stop();
            }
            finally
            {
                running = false;
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        public float waitTime { get; set; }
        float until = -1f;

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        public override bool keepWaiting
        {
            get
            {
                if (until < 0f) until = Time.unscaledTime + waitTime;
                return Time.unscaledTime < until - 1e-5f;
            }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return !predicate(); }
        }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;

        public WaitWhile(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return predicate(); }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get { return isDone ? 1f : 0f; } }
        public int priority { get; set; }
        public event Action<AsyncOperation> completed;

        internal void Complete()
        {
            isDone = true;
            var c = completed;
            if (c != null) c(this);
        }
    }
}

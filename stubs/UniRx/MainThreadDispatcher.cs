// Stand-in for UniRx's MainThreadDispatcher and the frame-loop observables built on it: coroutines
// run on a hidden MonoBehaviour host, which also hands on the engine's pause and quit messages;
// EveryUpdate and DelayFrame count EngineLoop frames through Scheduler.MainThread.
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UniRx.Triggers;
using Rx = System.Reactive.Linq.Observable;
using RxScheduler = System.Reactive.Concurrency.Scheduler;

namespace UniRx
{
    public static class MainThreadDispatcher
    {
        static DispatcherHost host;
        static Subject<bool> pause = new Subject<bool>();
        static Subject<Unit> quit = new Subject<Unit>();

        static MainThreadDispatcher()
        {
            EngineLoop.ResetHooks += () =>
            {
                pause = new Subject<bool>();
                quit = new Subject<Unit>();
            };
        }

        /// <summary>The hidden object that runs coroutines and receives OnApplicationPause/Quit.</summary>
        internal static MonoBehaviour Host
        {
            get
            {
                if (host == null)
                {
                    var go = new GameObject("MainThreadDispatcher");
                    UnityEngine.Object.DontDestroyOnLoad(go);
                    host = go.AddComponent<DispatcherHost>();
                }
                return host;
            }
        }

        public static Coroutine StartCoroutine(IEnumerator routine)
        {
            return Host.StartCoroutine(routine);
        }

        public static void StopCoroutine(Coroutine coroutine)
        {
            if (host != null) host.StopCoroutine(coroutine);
        }

        /// <summary>Steps the routine once each frame (a micro coroutine yields only null) on the host.</summary>
        public static void StartUpdateMicroCoroutine(IEnumerator routine)
        {
            Host.StartCoroutine(routine);
        }

        internal static IObservable<bool> OnApplicationPauseAsObservable()
        {
            return Rx.Defer(() =>
            {
                var unused = Host;
                return pause;
            });
        }

        internal static IObservable<Unit> OnApplicationQuitAsObservable()
        {
            return Rx.Defer(() =>
            {
                var unused = Host;
                return quit;
            });
        }

        internal sealed class DispatcherHost : MonoBehaviour
        {
            void OnApplicationPause(bool paused)
            {
                pause.OnNext(paused);
            }

            void OnApplicationQuit()
            {
                quit.OnNext(Unit.Default);
                quit.OnCompleted();
            }
        }
    }

    public enum FrameCountType
    {
        Update,
        FixedUpdate,
        EndOfFrame
    }

    public static partial class Observable
    {
        /// <summary>The frame number counted from the subscription, once each frame.</summary>
        public static IObservable<long> EveryUpdate()
        {
            return Rx.Create<long>(observer =>
            {
                long count = 0;
                return RxScheduler.Schedule(Scheduler.MainThread.AsRx(), self =>
                {
                    observer.OnNext(count++);
                    self();
                });
            });
        }

        public static IObservable<bool> EveryApplicationPause()
        {
            return MainThreadDispatcher.OnApplicationPauseAsObservable();
        }

        public static IObservable<Unit> OnceApplicationQuit()
        {
            return Rx.Take(MainThreadDispatcher.OnApplicationQuitAsObservable(), 1);
        }

        /// <summary>Runs the coroutine on the dispatcher; Unit and completion when it ends.</summary>
        public static IObservable<Unit> FromCoroutine(Func<IEnumerator> coroutine)
        {
            return Run<Unit>(observer => Guard(coroutine(), observer, () =>
            {
                observer.OnNext(Unit.Default);
                observer.OnCompleted();
            }));
        }

        /// <summary>Runs the coroutine on the dispatcher; the coroutine itself notifies the observer.</summary>
        public static IObservable<T> FromCoroutine<T>(Func<IObserver<T>, IEnumerator> coroutine)
        {
            return Run<T>(observer => Guard(coroutine(observer), observer, null));
        }

        static IObservable<T> Run<T>(Func<IObserver<T>, IEnumerator> routine)
        {
            return Rx.Create<T>(observer =>
            {
                var running = MainThreadDispatcher.StartCoroutine(routine(observer));
                return Disposable.Create(() => MainThreadDispatcher.StopCoroutine(running));
            });
        }

        /// <summary>Steps the routine, handing an exception it throws to the observer.</summary>
        static IEnumerator Guard<T>(IEnumerator routine, IObserver<T> observer, System.Action onEnd)
        {
            while (true)
            {
                bool more;
                try
                {
                    more = routine.MoveNext();
                }
                catch (Exception e)
                {
                    observer.OnError(e);
                    yield break;
                }
                if (!more) break;
                yield return routine.Current;
            }
            if (onEnd != null) onEnd();
        }

        /// <summary>One Unit on the next frame, then the end.</summary>
        public static IObservable<Unit> NextFrame(FrameCountType frameCountType = FrameCountType.Update)
        {
            return Rx.Create<Unit>(observer => AfterFrames(1, () =>
            {
                observer.OnNext(Unit.Default);
                observer.OnCompleted();
            }));
        }

        /// <summary>Hands each value and the completion on the given number of frames later.</summary>
        public static IObservable<T> DelayFrame<T>(this IObservable<T> source, int frameCount, FrameCountType frameCountType = FrameCountType.Update)
        {
            return Rx.Create<T>(observer =>
            {
                var pending = new CompositeDisposable();
                pending.Add(source.Subscribe(
                    value => pending.Add(AfterFrames(frameCount, () => observer.OnNext(value))),
                    observer.OnError,
                    () => pending.Add(AfterFrames(frameCount, observer.OnCompleted))));
                return pending;
            });
        }

        static IDisposable AfterFrames(int frames, System.Action action)
        {
            if (frames <= 0)
            {
                action();
                return Disposable.Empty;
            }
            return RxScheduler.Schedule(Scheduler.MainThread.AsRx(), frames, (left, self) =>
            {
                if (left <= 1) action();
                else self(left - 1);
            });
        }

        public static IObservable<T> TakeUntilDisable<T>(this IObservable<T> source, Component target)
        {
            return Rx.TakeUntil(source, target.OnDisableAsObservable());
        }

        public static IObservable<T> TakeUntilDisable<T>(this IObservable<T> source, GameObject target)
        {
            return Rx.TakeUntil(source, target.transform.OnDisableAsObservable());
        }
    }

    public static partial class ObservableTriggerExtensions
    {
        public static IObservable<Unit> OnDisableAsObservable(this Component component)
        {
            var trigger = component.GetComponent<ObservableDisableTrigger>();
            if (trigger == null) trigger = component.gameObject.AddComponent<ObservableDisableTrigger>();
            return trigger.OnDisableAsObservable();
        }
    }

    public static class UnityEventExtensions
    {
        public static IObservable<Tuple<T0, T1, T2>> AsObservable<T0, T1, T2>(this UnityEvent<T0, T1, T2> unityEvent)
        {
            return Rx.Create<Tuple<T0, T1, T2>>(observer =>
            {
                UnityAction<T0, T1, T2> call = (a, b, c) => observer.OnNext(Tuple.Create(a, b, c));
                unityEvent.AddListener(call);
                return Disposable.Create(() => unityEvent.RemoveListener(call));
            });
        }
    }

    public static class AsyncOperationExtensions
    {
        /// <summary>The operation itself once it is done, then completion.</summary>
        public static IObservable<T> AsObservable<T>(this T asyncOperation) where T : AsyncOperation
        {
            return Observable.FromCoroutine<T>(observer => WaitFor(asyncOperation, observer));
        }

        public static IObservable<T> AsAsyncOperationObservable<T>(this T asyncOperation, IProgress<float> progress = null) where T : AsyncOperation
        {
            return Observable.FromCoroutine<T>(observer => WaitFor(asyncOperation, observer));
        }

        static IEnumerator WaitFor<T>(T asyncOperation, IObserver<T> observer) where T : AsyncOperation
        {
            while (!asyncOperation.isDone) yield return null;
            observer.OnNext(asyncOperation);
            observer.OnCompleted();
        }
    }
}

namespace UniRx.Triggers
{
    /// <summary>Added to a GameObject to report its OnDisable messages.</summary>
    public class ObservableDisableTrigger : MonoBehaviour
    {
        Subject<Unit> onDisable;

        void OnDisable()
        {
            if (onDisable != null) onDisable.OnNext(Unit.Default);
        }

        void OnDestroy()
        {
            if (onDisable != null) onDisable.OnCompleted();
        }

        public IObservable<Unit> OnDisableAsObservable()
        {
            return onDisable ?? (onDisable = new Subject<Unit>());
        }
    }
}

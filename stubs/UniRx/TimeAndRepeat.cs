// Stand-in for more of UniRx's operators: Delay, Timeout (on Scheduler.MainThread's game time unless
// a scheduler is given), WithLatestFrom and count Buffer handed on to System.Reactive; RepeatUntilDestroy
// (subscribes again when the source ends, until the component is destroyed) and OnEnableAsObservable
// (a trigger component that reports the GameObject's OnEnable messages).
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using UnityEngine;
using UniRx.Triggers;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static partial class Observable
    {
        public static IObservable<T> Delay<T>(this IObservable<T> source, TimeSpan dueTime, IScheduler scheduler)
        {
            return Rx.Delay(source, dueTime, scheduler.AsRx());
        }

        public static IObservable<T> Timeout<T>(this IObservable<T> source, TimeSpan dueTime)
        {
            return Rx.Timeout(source, dueTime, Scheduler.MainThread.AsRx());
        }

        public static IObservable<TResult> WithLatestFrom<TLeft, TRight, TResult>(this IObservable<TLeft> left, IObservable<TRight> right, Func<TLeft, TRight, TResult> selector)
        {
            return Rx.WithLatestFrom(left, right, selector);
        }

        public static IObservable<IList<T>> Buffer<T>(this IObservable<T> source, int count)
        {
            return Rx.Buffer(source, count);
        }

        /// <summary>
        /// Subscribes to the source again each time it ends, until the component is destroyed. A source
        /// that ends in the frame it was subscribed in is subscribed again on the next frame, so that
        /// it cannot spin.
        /// </summary>
        public static IObservable<T> RepeatUntilDestroy<T>(this IObservable<T> source, Component target)
        {
            return Rx.Create<T>(observer =>
            {
                var current = new SerialDisposable();
                var stopped = false;
                Action subscribe = null;
                subscribe = () =>
                {
                    if (stopped) return;
                    if (!target)
                    {
                        observer.OnCompleted();
                        return;
                    }
                    var frame = Time.frameCount;
                    var inner = new SingleAssignmentDisposable();
                    current.Disposable = inner;
                    inner.Disposable = source.Subscribe(observer.OnNext, observer.OnError, () =>
                    {
                        if (Time.frameCount != frame) subscribe();
                        else current.Disposable = NextFrame().Subscribe(_ => subscribe());
                    });
                };
                subscribe();
                return Disposable.Create(() =>
                {
                    stopped = true;
                    current.Dispose();
                });
            });
        }
    }

    public static partial class ObservableTriggerExtensions
    {
        public static IObservable<Unit> OnEnableAsObservable(this Component component)
        {
            var trigger = component.GetComponent<ObservableEnableTrigger>();
            if (trigger == null) trigger = component.gameObject.AddComponent<ObservableEnableTrigger>();
            return trigger.OnEnableAsObservable();
        }
    }
}

namespace UniRx.Triggers
{
    /// <summary>Added to a GameObject to report its OnEnable messages.</summary>
    public class ObservableEnableTrigger : MonoBehaviour
    {
        Subject<Unit> onEnable;

        void OnEnable()
        {
            if (onEnable != null) onEnable.OnNext(Unit.Default);
        }

        void OnDestroy()
        {
            if (onEnable != null) onEnable.OnCompleted();
        }

        public IObservable<Unit> OnEnableAsObservable()
        {
            return onEnable ?? (onEnable = new Subject<Unit>());
        }
    }
}

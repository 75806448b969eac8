// Stand-in for more of UniRx's Observable: concatenation, error handling (OnErrorRetry, CatchIgnore),
// side effects and buffering, handed on to System.Reactive; time-based ones run on Scheduler.MainThread.
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static partial class Observable
    {
        public static IObservable<T> Concat<T>(params IObservable<T>[] sources)
        {
            return Rx.Concat(sources);
        }

        public static IObservable<Unit> ReturnUnit()
        {
            return Return(Unit.Default);
        }

        /// <summary>Runs the function on the thread pool and hands on its result.</summary>
        public static IObservable<T> Start<T>(Func<T> function)
        {
            return Rx.Start(function, Scheduler.ThreadPool.AsRx());
        }

        /// <summary>One Unit once every source has completed.</summary>
        public static IObservable<Unit> WhenAll(params IObservable<Unit>[] sources)
        {
            return Rx.Concat(Rx.IgnoreElements(Rx.Merge(sources)), Rx.Return(Unit.Default, Scheduler.Immediate.AsRx()));
        }

        public static IObservable<T> First<T>(this IObservable<T> source, Func<T, bool> predicate)
        {
            return FirstOf(source, predicate);
        }

        public static IObservable<T> FirstOrDefault<T>(this IObservable<T> source, Func<T, bool> predicate)
        {
            return Rx.FirstOrDefaultAsync(source, predicate);
        }

        public static IObservable<T> SkipWhile<T>(this IObservable<T> source, Func<T, bool> predicate)
        {
            return Rx.SkipWhile(source, predicate);
        }

        public static IObservable<TOther> SelectMany<T, TOther>(this IObservable<T> source, IObservable<TOther> other)
        {
            return Rx.SelectMany(source, other);
        }

        public static IObservable<IList<T>> Buffer<T, TBoundary>(this IObservable<T> source, IObservable<TBoundary> boundaries)
        {
            return Rx.Buffer(source, boundaries);
        }

        public static IObservable<T> Throttle<T>(this IObservable<T> source, TimeSpan dueTime)
        {
            return Rx.Throttle(source, dueTime, Scheduler.MainThread.AsRx());
        }

        public static IObservable<T> SubscribeOnMainThread<T>(this IObservable<T> source)
        {
            return Rx.SubscribeOn(source, Scheduler.MainThread.AsRx());
        }

        public static IObservable<T> DoOnError<T>(this IObservable<T> source, Action<Exception> onError)
        {
            return Rx.Do(source, _ => { }, onError);
        }

        /// <summary>Runs the action once the source ends, fails or is unsubscribed.</summary>
        public static IObservable<T> Finally<T>(this IObservable<T> source, System.Action finallyAction)
        {
            return Rx.Finally(source, finallyAction);
        }

        public static IObservable<T> DoOnCompleted<T>(this IObservable<T> source, System.Action onCompleted)
        {
            return Rx.Do(source, _ => { }, onCompleted);
        }

        /// <summary>Runs the action each time the source is subscribed to, before subscribing.</summary>
        public static IObservable<T> DoOnSubscribe<T>(this IObservable<T> source, System.Action onSubscribe)
        {
            return Rx.Defer(() =>
            {
                onSubscribe();
                return source;
            });
        }

        /// <summary>Runs the action when the subscription is disposed before the source ends or fails.</summary>
        public static IObservable<T> DoOnCancel<T>(this IObservable<T> source, System.Action onCancel)
        {
            return Rx.Create<T>(observer =>
            {
                var ended = false;
                var subscription = source.Subscribe(
                    observer.OnNext,
                    error => { ended = true; observer.OnError(error); },
                    () => { ended = true; observer.OnCompleted(); });
                return System.Reactive.Disposables.Disposable.Create(() =>
                {
                    subscription.Dispose();
                    if (!ended) onCancel();
                });
            });
        }

        /// <summary>The values of the latest inner stream, dropping the one before it.</summary>
        public static IObservable<T> Switch<T>(this IObservable<IObservable<T>> sources)
        {
            return Rx.Switch(sources);
        }

        /// <summary>The value first, then the source's values.</summary>
        public static IObservable<T> StartWith<T>(this IObservable<T> source, T value)
        {
            return Rx.StartWith(source, value);
        }

        /// <summary>On an error of type TException goes on with the stream the handler gives.</summary>
        public static IObservable<T> Catch<T, TException>(this IObservable<T> source, Func<TException, IObservable<T>> errorHandler)
            where TException : Exception
        {
            return Rx.Catch(source, errorHandler);
        }

        /// <summary>On an error of type TException calls onError and completes quietly.</summary>
        public static IObservable<T> CatchIgnore<T, TException>(this IObservable<T> source, Action<TException> onError)
            where TException : Exception
        {
            return Rx.Catch<T, TException>(source, ex =>
            {
                onError(ex);
                return Rx.Empty<T>(Scheduler.Immediate.AsRx());
            });
        }

        /// <summary>Subscribes again after any error, without end.</summary>
        public static IObservable<T> OnErrorRetry<T>(this IObservable<T> source)
        {
            return Rx.Retry(source);
        }

        public static IObservable<T> OnErrorRetry<T, TException>(this IObservable<T> source, Action<TException> onError, int retryCount)
            where TException : Exception
        {
            return OnErrorRetry(source, onError, retryCount, TimeSpan.Zero);
        }

        public static IObservable<T> OnErrorRetry<T, TException>(this IObservable<T> source, Action<TException> onError, TimeSpan delay)
            where TException : Exception
        {
            return OnErrorRetry(source, onError, int.MaxValue, delay);
        }

        /// <summary>
        /// On an error of type TException calls onError and subscribes again after the delay (on the
        /// next frame at the soonest), until retryCount subscriptions have failed; then hands the error on.
        /// Other errors are handed on at once.
        /// </summary>
        public static IObservable<T> OnErrorRetry<T, TException>(this IObservable<T> source, Action<TException> onError, int retryCount, TimeSpan delay)
            where TException : Exception
        {
            return Rx.Defer(() =>
            {
                var failures = 0;
                IObservable<T> attempt = null;
                attempt = Rx.Catch<T, TException>(source, ex =>
                {
                    onError(ex);
                    failures++;
                    if (retryCount != int.MaxValue && failures >= retryCount) return Rx.Throw<T>(ex, Scheduler.Immediate.AsRx());
                    return Rx.DelaySubscription(Rx.Defer(() => attempt), delay, Scheduler.MainThread.AsRx());
                });
                return attempt;
            });
        }
    }
}

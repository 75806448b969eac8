// Stand-in for UniRx's Observable: the factories and operators the app calls, handed on to
// System.Reactive, with time-based ones on Scheduler.MainThread (the frame loop) as in UniRx.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static partial class Observable
    {
        // Factories
        public static IObservable<long> Timer(TimeSpan dueTime)
        {
            return Rx.Timer(dueTime, Scheduler.MainThread.AsRx());
        }

        public static IObservable<long> Timer(TimeSpan dueTime, TimeSpan period)
        {
            return Rx.Timer(dueTime, period, Scheduler.MainThread.AsRx());
        }

        public static IObservable<long> Timer(TimeSpan dueTime, IScheduler scheduler)
        {
            return Rx.Timer(dueTime, scheduler.AsRx());
        }

        public static IObservable<long> Timer(TimeSpan dueTime, TimeSpan period, IScheduler scheduler)
        {
            return Rx.Timer(dueTime, period, scheduler.AsRx());
        }

        /// <summary>Each value the event hands its handlers, while subscribed.</summary>
        public static IObservable<T> FromEvent<T>(Action<Action<T>> addHandler, Action<Action<T>> removeHandler)
        {
            return Rx.FromEvent<T>(addHandler, removeHandler);
        }

        public static IObservable<long> Interval(TimeSpan period)
        {
            return Rx.Interval(period, Scheduler.MainThread.AsRx());
        }

        public static IObservable<long> Interval(TimeSpan period, IScheduler scheduler)
        {
            return Rx.Interval(period, scheduler.AsRx());
        }

        public static IObservable<T> Return<T>(T value)
        {
            return Rx.Return(value, Scheduler.Immediate.AsRx());
        }

        public static IObservable<T> Empty<T>()
        {
            return Rx.Empty<T>(Scheduler.Immediate.AsRx());
        }

        public static IObservable<T> Never<T>()
        {
            return Rx.Never<T>();
        }

        public static IObservable<T> Throw<T>(Exception error)
        {
            return Rx.Throw<T>(error, Scheduler.Immediate.AsRx());
        }

        public static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe)
        {
            return Rx.Create(subscribe);
        }

        public static IObservable<T> Defer<T>(Func<IObservable<T>> factory)
        {
            return Rx.Defer(factory);
        }

        public static IObservable<T> Merge<T>(params IObservable<T>[] sources)
        {
            return Rx.Merge(sources);
        }

        public static IObservable<T> Merge<T>(this IObservable<IObservable<T>> sources)
        {
            return Rx.Merge(sources);
        }

        public static IObservable<T> Merge<T>(this IObservable<T> first, params IObservable<T>[] seconds)
        {
            var all = new List<IObservable<T>> { first };
            all.AddRange(seconds);
            return Rx.Merge(all);
        }

        // Operators
        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate)
        {
            return Rx.Where(source, predicate);
        }

        public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, TR> selector)
        {
            return Rx.Select(source, selector);
        }

        public static IObservable<TR> SelectMany<T, TR>(this IObservable<T> source, Func<T, IObservable<TR>> selector)
        {
            return Rx.SelectMany(source, selector);
        }

        public static IObservable<TR> SelectMany<T, TC, TR>(this IObservable<T> source, Func<T, IObservable<TC>> collectionSelector, Func<T, TC, TR> resultSelector)
        {
            return Rx.SelectMany(source, collectionSelector, resultSelector);
        }

        public static IObservable<TR> SelectMany<T, TR>(this IObservable<T> source, Func<T, IEnumerable<TR>> selector)
        {
            return Rx.SelectMany(source, selector);
        }

        public static IObservable<T> TakeUntil<T, TOther>(this IObservable<T> source, IObservable<TOther> other)
        {
            return Rx.TakeUntil(source, other);
        }

        public static IObservable<T> Take<T>(this IObservable<T> source, int count)
        {
            return Rx.Take(source, count);
        }

        public static IObservable<T> Skip<T>(this IObservable<T> source, int count)
        {
            return Rx.Skip(source, count);
        }

        /// <summary>The first value; a source that ends with none ends in an error (InvalidOperationException), as in UniRx.</summary>
        public static IObservable<T> First<T>(this IObservable<T> source)
        {
            return FirstOf(source, _ => true);
        }

        public static IObservable<T> DistinctUntilChanged<T>(this IObservable<T> source)
        {
            return Rx.DistinctUntilChanged(source);
        }

        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext)
        {
            return Rx.Do(source, onNext);
        }

        public static IObservable<T> AsObservable<T>(this IObservable<T> source)
        {
            return Rx.AsObservable(source);
        }

        public static IObservable<Unit> AsUnitObservable<T>(this IObservable<T> source)
        {
            return Rx.Select(source, _ => Unit.Default);
        }

        public static IObservable<T> ObserveOn<T>(this IObservable<T> source, IScheduler scheduler)
        {
            return Rx.ObserveOn(source, scheduler.AsRx());
        }

        public static IObservable<T> ObserveOnMainThread<T>(this IObservable<T> source)
        {
            return Rx.ObserveOn(source, Scheduler.MainThread.AsRx());
        }

        // Subscribe, in UniRx's namespace so the app needs no System.Reactive import.
        public static IDisposable Subscribe<T>(this IObservable<T> source)
        {
            return System.ObservableExtensions.Subscribe(source);
        }

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
        {
            return System.ObservableExtensions.Subscribe(source, onNext);
        }

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError)
        {
            return System.ObservableExtensions.Subscribe(source, onNext, onError);
        }

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, System.Action onCompleted)
        {
            return System.ObservableExtensions.Subscribe(source, onNext, onCompleted);
        }

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError, System.Action onCompleted)
        {
            return System.ObservableExtensions.Subscribe(source, onNext, onError, onCompleted);
        }
    }
}

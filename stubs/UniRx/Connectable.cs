// Stand-in for UniRx's IConnectableObservable with Replay/RefCount, and for CombineLatest and
// ToObservable: handed on to System.Reactive.
using System;
using System.Collections.Generic;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public interface IConnectableObservable<T> : IObservable<T>
    {
        IDisposable Connect();
    }

    internal sealed class RxConnectable<T> : IConnectableObservable<T>
    {
        internal readonly System.Reactive.Subjects.IConnectableObservable<T> Inner;

        public RxConnectable(System.Reactive.Subjects.IConnectableObservable<T> inner)
        {
            Inner = inner;
        }

        public IDisposable Connect()
        {
            return Inner.Connect();
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            return Inner.Subscribe(observer);
        }
    }

    public static partial class Observable
    {
        /// <summary>Shares one subscription and hands the last bufferSize values to late subscribers.</summary>
        public static IConnectableObservable<T> Replay<T>(this IObservable<T> source, int bufferSize)
        {
            return new RxConnectable<T>(Rx.Replay(source, bufferSize));
        }

        /// <summary>Connects at the first subscriber and disconnects when the last one leaves.</summary>
        public static IObservable<T> RefCount<T>(this IConnectableObservable<T> source)
        {
            var rx = source as RxConnectable<T>;
            return rx != null ? Rx.RefCount(rx.Inner) : Rx.Defer(() => { source.Connect(); return (IObservable<T>)source; });
        }

        public static IObservable<TResult> CombineLatest<TLeft, TRight, TResult>(this IObservable<TLeft> left, IObservable<TRight> right,
            Func<TLeft, TRight, TResult> selector)
        {
            return Rx.CombineLatest(left, right, selector);
        }

        /// <summary>The items one by one, on subscription (on the subscribing thread).</summary>
        public static IObservable<T> ToObservable<T>(this IEnumerable<T> source)
        {
            return Rx.ToObservable(source, Scheduler.CurrentThread.AsRx());
        }
    }
}

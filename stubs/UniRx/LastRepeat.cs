// Stand-in for UniRx's Last and Repeat operators, handed on to System.Reactive: Last gives the source's
// last value when it completes; Repeat subscribes again each time the source completes.
using System;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static partial class Observable
    {
        public static IObservable<T> Last<T>(this IObservable<T> source)
        {
            return Rx.LastAsync(source);
        }

        public static IObservable<T> Repeat<T>(this IObservable<T> source)
        {
            return Rx.Repeat(source);
        }
    }
}

// Stand-in for UniRx's Select with the element's index (BackendAuthenticationService), handed on to
// System.Reactive.
using System;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static partial class Observable
    {
        public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, int, TR> selector)
        {
            return Rx.Select(source, selector);
        }
    }
}

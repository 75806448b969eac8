// Stand-in for UniRx's ContinueWith and ToList: ContinueWith waits for the source to end and then
// follows the observable made from its last value (an empty source just ends); ToList hands on all
// the values as one list when the source ends.
using System;
using System.Collections.Generic;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static partial class Observable
    {
        public static IObservable<TR> ContinueWith<T, TR>(this IObservable<T> source, Func<T, IObservable<TR>> selector)
        {
            return Rx.Create<TR>(observer =>
            {
                var seen = false;
                var last = default(T);
                // The source may end inside Subscribe (Return does): the continuation is kept apart
                // from the source's subscription so that assigning the latter cannot end it.
                var first = new System.Reactive.Disposables.SingleAssignmentDisposable();
                var next = new System.Reactive.Disposables.SerialDisposable();
                first.Disposable = source.Subscribe(
                    value =>
                    {
                        seen = true;
                        last = value;
                    },
                    observer.OnError,
                    () =>
                    {
                        if (!seen)
                        {
                            observer.OnCompleted();
                            return;
                        }
                        IObservable<TR> continuation;
                        try
                        {
                            continuation = selector(last);
                        }
                        catch (Exception e)
                        {
                            observer.OnError(e);
                            return;
                        }
                        next.Disposable = continuation.Subscribe(observer);
                    });
                return new System.Reactive.Disposables.CompositeDisposable(first, next);
            });
        }

        public static IObservable<TR> ContinueWith<T, TR>(this IObservable<T> source, IObservable<TR> other)
        {
            return ContinueWith(source, _ => other);
        }

        public static IObservable<IList<T>> ToList<T>(this IObservable<T> source)
        {
            return Rx.ToList(source);
        }
    }
}

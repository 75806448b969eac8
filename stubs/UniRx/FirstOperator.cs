// Stand-in for UniRx's First: the first element (that matches) is marked as published before it is
// handed on, so a completion that arrives while the observer handles it (e.g. the observer closes
// the source) ends the sequence quietly, as in UniRx, instead of as "no elements".
using System;
using System.Reactive.Disposables;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static partial class Observable
    {
        static IObservable<T> FirstOf<T>(IObservable<T> source, Func<T, bool> predicate)
        {
            return Rx.Create<T>(observer =>
            {
                var published = false;
                var subscription = new SingleAssignmentDisposable();
                subscription.Disposable = source.Subscribe(Observer.Create<T>(value =>
                {
                    if (published) return;
                    bool match;
                    try
                    {
                        match = predicate(value);
                    }
                    catch (Exception e)
                    {
                        published = true;
                        observer.OnError(e);
                        return;
                    }
                    if (!match) return;
                    published = true;
                    observer.OnNext(value);
                    observer.OnCompleted();
                    subscription.Dispose();
                }, e =>
                {
                    if (published) return;
                    published = true;
                    observer.OnError(e);
                }, () =>
                {
                    if (published) return;
                    published = true;
                    observer.OnError(new InvalidOperationException("sequence is empty"));
                }));
                return subscription;
            });
        }
    }
}

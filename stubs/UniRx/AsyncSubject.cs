// Stand-in for UniRx's AsyncSubject: it keeps the last value it was given and, once completed,
// hands that value and the completion to every subscriber, also to those that come later
// (System.Reactive's AsyncSubject does the work).
using System;

namespace UniRx
{
    public sealed class AsyncSubject<T> : ISubject<T>, IDisposable
    {
        readonly System.Reactive.Subjects.AsyncSubject<T> inner = new System.Reactive.Subjects.AsyncSubject<T>();

        public void OnNext(T value)
        {
            inner.OnNext(value);
        }

        public void OnError(Exception error)
        {
            inner.OnError(error);
        }

        public void OnCompleted()
        {
            inner.OnCompleted();
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            return inner.Subscribe(observer);
        }

        public void Dispose()
        {
            inner.Dispose();
        }
    }
}

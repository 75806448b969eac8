// Stand-ins for UniRx's Unit, Subject and ReactiveProperty: a Subject hands values to its current
// observers; a ReactiveProperty holds a value, gives it to each new subscriber and notifies on change.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UniRx
{
    [Serializable]
    public struct Unit : IEquatable<Unit>
    {
        public static Unit Default
        {
            get { return new Unit(); }
        }

        public bool Equals(Unit other)
        {
            return true;
        }

        public override bool Equals(object obj)
        {
            return obj is Unit;
        }

        public override int GetHashCode()
        {
            return 0;
        }

        public override string ToString()
        {
            return "()";
        }
    }

    public interface ISubject<T> : IObserver<T>, IObservable<T>
    {
    }

    public sealed class Subject<T> : ISubject<T>, IDisposable
    {
        readonly System.Reactive.Subjects.Subject<T> inner = new System.Reactive.Subjects.Subject<T>();

        public bool HasObservers
        {
            get { return inner.HasObservers; }
        }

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

    public interface IReadOnlyReactiveProperty<T> : IObservable<T>
    {
        T Value { get; }
        bool HasValue { get; }
    }

    public interface IReactiveProperty<T> : IReadOnlyReactiveProperty<T>
    {
        new T Value { get; set; }
    }

    [Serializable]
    public class ReactiveProperty<T> : IReactiveProperty<T>, IDisposable
    {
        [NonSerialized] readonly List<IObserver<T>> observers = new List<IObserver<T>>();
        [NonSerialized] bool disposed;
        [UnityEngine.SerializeField] T value;

        public ReactiveProperty()
        {
        }

        public ReactiveProperty(T initialValue)
        {
            value = initialValue;
        }

        public T Value
        {
            get { return value; }
            set
            {
                if (EqualityComparer<T>.Default.Equals(this.value, value)) return;
                SetValueAndForceNotify(value);
            }
        }

        public bool HasValue
        {
            get { return true; }
        }

        public void SetValueAndForceNotify(T newValue)
        {
            value = newValue;
            if (disposed) return;
            foreach (var o in observers.ToList()) o.OnNext(newValue);
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (disposed)
            {
                observer.OnCompleted();
                return System.Reactive.Disposables.Disposable.Empty;
            }
            observers.Add(observer);
            observer.OnNext(value);
            return System.Reactive.Disposables.Disposable.Create(() => observers.Remove(observer));
        }

        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            foreach (var o in observers.ToList()) o.OnCompleted();
            observers.Clear();
        }

        public override string ToString()
        {
            return value == null ? "(null)" : value.ToString();
        }
    }

    public class ReadOnlyReactiveProperty<T> : IReadOnlyReactiveProperty<T>, IDisposable
    {
        readonly ReactiveProperty<T> property = new ReactiveProperty<T>();
        readonly IDisposable source;

        public ReadOnlyReactiveProperty(IObservable<T> source)
        {
            this.source = source.Subscribe(Observer.Create<T>(v => property.Value = v));
        }

        public T Value
        {
            get { return property.Value; }
        }

        public bool HasValue
        {
            get { return true; }
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            return property.Subscribe(observer);
        }

        public void Dispose()
        {
            source.Dispose();
            property.Dispose();
        }
    }

    public static class Observer
    {
        public static IObserver<T> Create<T>(Action<T> onNext)
        {
            return System.Reactive.Observer.Create(onNext);
        }

        public static IObserver<T> Create<T>(Action<T> onNext, Action<Exception> onError, System.Action onCompleted)
        {
            return System.Reactive.Observer.Create(onNext, onError, onCompleted);
        }
    }
}

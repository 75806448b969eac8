// Stand-ins for Zenject's signals (declared with DiContainer.DeclareSignal, one instance per
// container): Fire hands the arguments to everyone subscribed to AsObservable at that moment, and
// to the handlers added with += (removed with -=).
using System;
using System.Collections.Generic;
using UniRx;

namespace Zenject
{
    public abstract class Signal<TDerived> where TDerived : Signal<TDerived>
    {
        readonly Subject<Unit> stream = new Subject<Unit>();

        public IObservable<Unit> AsObservable
        {
            get { return stream.AsObservable(); }
        }

        public void Fire()
        {
            stream.OnNext(Unit.Default);
        }
    }

    public abstract class Signal<TDerived, TParam1> where TDerived : Signal<TDerived, TParam1>
    {
        readonly Subject<TParam1> stream = new Subject<TParam1>();

        public IObservable<TParam1> AsObservable
        {
            get { return stream.AsObservable(); }
        }

        public void Fire(TParam1 p1)
        {
            stream.OnNext(p1);
        }

        readonly List<KeyValuePair<Action<TParam1>, IDisposable>> listeners = new List<KeyValuePair<Action<TParam1>, IDisposable>>();

        /// <summary>signal += handler: the handler is called on each Fire from now on.</summary>
        public static TDerived operator +(Signal<TDerived, TParam1> signal, Action<TParam1> listener)
        {
            signal.listeners.Add(new KeyValuePair<Action<TParam1>, IDisposable>(listener, UniRx.Observable.Subscribe(signal.stream, listener)));
            return (TDerived)signal;
        }

        /// <summary>signal -= handler: the handler (added with +=) is called no more.</summary>
        public static TDerived operator -(Signal<TDerived, TParam1> signal, Action<TParam1> listener)
        {
            var index = signal.listeners.FindIndex(l => l.Key == listener);
            if (index >= 0)
            {
                signal.listeners[index].Value.Dispose();
                signal.listeners.RemoveAt(index);
            }
            return (TDerived)signal;
        }
    }

    public abstract class Signal<TDerived, TParam1, TParam2> where TDerived : Signal<TDerived, TParam1, TParam2>
    {
        readonly Subject<Tuple<TParam1, TParam2>> stream = new Subject<Tuple<TParam1, TParam2>>();

        public IObservable<Tuple<TParam1, TParam2>> AsObservable
        {
            get { return stream.AsObservable(); }
        }

        public void Fire(TParam1 p1, TParam2 p2)
        {
            stream.OnNext(Tuple.Create(p1, p2));
        }
    }
}

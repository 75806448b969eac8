// Stand-in for UniRx's frame-counted interval and its delegate-typed FromEvent (the form that
// converts a handler to the event's own delegate type), on EngineLoop's frames.
using System;
using System.Linq;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static partial class Observable
    {
        /// <summary>Fires 0, 1, 2, ... once every intervalFrameCount frames.</summary>
        public static IObservable<long> IntervalFrame(int intervalFrameCount)
        {
            return EveryUpdate().Where(frame => (frame + 1) % intervalFrameCount == 0).Select(frame => (frame + 1) / intervalFrameCount - 1);
        }

        public static IObservable<TEventArgs> FromEvent<TDelegate, TEventArgs>(Func<Action<TEventArgs>, TDelegate> conversion, Action<TDelegate> addHandler, Action<TDelegate> removeHandler)
        {
            return Rx.Create<TEventArgs>(observer =>
            {
                var handler = conversion(observer.OnNext);
                addHandler(handler);
                return () => removeHandler(handler);
            });
        }
    }
}

// Stand-in for UniRx.Diagnostics: the Debug operator, which logs each notification to the console.
using System;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx.Diagnostics
{
    public static class ObserveDebugExtensions
    {
        public static IObservable<T> Debug<T>(this IObservable<T> source, string label = null)
        {
            var prefix = label == null ? "" : "[" + label + "] ";
            return Rx.Do(source,
                x => UnityEngine.Debug.Log(prefix + "OnNext(" + x + ")"),
                ex => UnityEngine.Debug.Log(prefix + "OnError(" + ex + ")"),
                () => UnityEngine.Debug.Log(prefix + "OnCompleted()"));
        }
    }
}

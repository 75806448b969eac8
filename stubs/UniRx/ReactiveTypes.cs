// Stand-ins for UniRx's serializable ReactiveProperty subclasses, ScheduledNotifier (a progress
// reporter that is also an observable) and the ReactiveProperty helpers the app calls.
using System;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    [Serializable]
    public class BoolReactiveProperty : ReactiveProperty<bool>
    {
        public BoolReactiveProperty()
        {
        }

        public BoolReactiveProperty(bool initialValue) : base(initialValue)
        {
        }
    }

    [Serializable]
    public class IntReactiveProperty : ReactiveProperty<int>
    {
        public IntReactiveProperty()
        {
        }

        public IntReactiveProperty(int initialValue) : base(initialValue)
        {
        }
    }

    [Serializable]
    public class StringReactiveProperty : ReactiveProperty<string>
    {
        public StringReactiveProperty()
        {
        }

        public StringReactiveProperty(string initialValue) : base(initialValue)
        {
        }
    }

    /// <summary>Hands each reported value to its subscribers at once.</summary>
    public class ScheduledNotifier<T> : IObservable<T>, IProgress<T>
    {
        readonly Subject<T> trigger = new Subject<T>();

        public void Report(T value)
        {
            trigger.OnNext(value);
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            return trigger.Subscribe(observer);
        }
    }

    public static class ReactivePropertyExtensions
    {
        public static ReadOnlyReactiveProperty<T> ToReadOnlyReactiveProperty<T>(this IObservable<T> source)
        {
            return new ReadOnlyReactiveProperty<T>(source);
        }

        /// <summary>Leaves out the current value that a property hands to each new subscriber.</summary>
        public static IObservable<T> SkipLatestValueOnSubscribe<T>(this IReadOnlyReactiveProperty<T> source)
        {
            return source.HasValue ? Rx.Skip(source, 1) : source;
        }
    }
}

// Stand-ins for UniRx's Unity glue: lifetimes tied to GameObjects (TakeUntilDestroy, AddTo,
// OnDestroyAsObservable), UI events as observables, and the disposables the app uses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static partial class Observable
    {
        public static IObservable<T> TakeUntilDestroy<T>(this IObservable<T> source, Component target)
        {
            return Rx.TakeUntil(source, target.gameObject.OnDestroyAsObservable());
        }

        public static IObservable<T> TakeUntilDestroy<T>(this IObservable<T> source, GameObject target)
        {
            return Rx.TakeUntil(source, target.OnDestroyAsObservable());
        }
    }

    public static partial class ObservableTriggerExtensions
    {
        public static IObservable<Unit> OnDestroyAsObservable(this GameObject gameObject)
        {
            return Rx.Create<Unit>(observer =>
            {
                if (!gameObject)
                {
                    observer.OnNext(Unit.Default);
                    observer.OnCompleted();
                    return System.Reactive.Disposables.Disposable.Empty;
                }
                var live = true;
                System.Action fire = () =>
                {
                    if (!live) return;
                    observer.OnNext(Unit.Default);
                    observer.OnCompleted();
                };
                gameObject.destroyedCallbacks += fire;
                return System.Reactive.Disposables.Disposable.Create(() =>
                {
                    live = false;
                    gameObject.destroyedCallbacks -= fire;
                });
            });
        }

        public static IObservable<Unit> OnDestroyAsObservable(this Component component)
        {
            return component.gameObject.OnDestroyAsObservable();
        }
    }

    public static class UnityUIComponentExtensions
    {
        public static IObservable<Unit> OnClickAsObservable(this Button button)
        {
            return Rx.Create<Unit>(observer =>
            {
                UnityEngine.Events.UnityAction call = () => observer.OnNext(Unit.Default);
                button.onClick.AddListener(call);
                return System.Reactive.Disposables.Disposable.Create(() => button.onClick.RemoveListener(call));
            });
        }

        /// <summary>The toggle's current isOn on subscribe, then each change.</summary>
        public static IObservable<bool> OnValueChangedAsObservable(this Toggle toggle)
        {
            return Rx.Create<bool>(observer =>
            {
                observer.OnNext(toggle.isOn);
                UnityEngine.Events.UnityAction<bool> call = observer.OnNext;
                toggle.onValueChanged.AddListener(call);
                return System.Reactive.Disposables.Disposable.Create(() => toggle.onValueChanged.RemoveListener(call));
            });
        }
    }

    public static class DisposableExtensions
    {
        public static T AddTo<T>(this T disposable, ICollection<IDisposable> container) where T : IDisposable
        {
            container.Add(disposable);
            return disposable;
        }

        public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
        {
            if (!gameObject)
            {
                disposable.Dispose();
                return disposable;
            }
            gameObject.destroyedCallbacks += () => disposable.Dispose();
            return disposable;
        }

        public static T AddTo<T>(this T disposable, Component component) where T : IDisposable
        {
            return AddTo(disposable, component.gameObject);
        }
    }

    public static class Disposable
    {
        public static readonly IDisposable Empty = System.Reactive.Disposables.Disposable.Empty;

        public static IDisposable Create(System.Action dispose)
        {
            return System.Reactive.Disposables.Disposable.Create(dispose);
        }
    }

    public static class StableCompositeDisposable
    {
        public static IDisposable Create(IDisposable disposable1, IDisposable disposable2)
        {
            return System.Reactive.Disposables.StableCompositeDisposable.Create(disposable1, disposable2);
        }
    }

    public sealed class CompositeDisposable : ICollection<IDisposable>, IDisposable
    {
        readonly List<IDisposable> items = new List<IDisposable>();

        public bool IsDisposed { get; private set; }

        public int Count
        {
            get { return items.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public void Add(IDisposable item)
        {
            if (IsDisposed) item.Dispose();
            else items.Add(item);
        }

        public bool Remove(IDisposable item)
        {
            var removed = items.Remove(item);
            if (removed) item.Dispose();
            return removed;
        }

        public void Clear()
        {
            var all = items.ToList();
            items.Clear();
            foreach (var d in all) d.Dispose();
        }

        public void Dispose()
        {
            IsDisposed = true;
            Clear();
        }

        public bool Contains(IDisposable item)
        {
            return items.Contains(item);
        }

        public void CopyTo(IDisposable[] array, int arrayIndex)
        {
            items.CopyTo(array, arrayIndex);
        }

        public IEnumerator<IDisposable> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }
}

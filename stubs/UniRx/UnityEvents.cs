// Stand-ins for UniRx's UnityEvent glue and pointer triggers: a UnityEvent as an observable (a
// listener added on subscribe, removed on dispose), and OnPointerEnter/ExitAsObservable through a
// trigger component that receives the pointer events sent to its GameObject.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static class UnityEventObservableExtensions
    {
        public static IObservable<Unit> AsObservable(this UnityEvent unityEvent)
        {
            return Rx.Create<Unit>(observer =>
            {
                UnityAction call = () => observer.OnNext(Unit.Default);
                unityEvent.AddListener(call);
                return System.Reactive.Disposables.Disposable.Create(() => unityEvent.RemoveListener(call));
            });
        }

        public static IObservable<T> AsObservable<T>(this UnityEvent<T> unityEvent)
        {
            return Rx.Create<T>(observer =>
            {
                UnityAction<T> call = observer.OnNext;
                unityEvent.AddListener(call);
                return System.Reactive.Disposables.Disposable.Create(() => unityEvent.RemoveListener(call));
            });
        }
    }
}

namespace UniRx.Triggers
{
    /// <summary>Added to a GameObject to report the pointer entering and leaving it.</summary>
    public class ObservablePointerEnterExitTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        readonly Subject<PointerEventData> onEnter = new Subject<PointerEventData>();
        readonly Subject<PointerEventData> onExit = new Subject<PointerEventData>();

        public void OnPointerEnter(PointerEventData eventData)
        {
            onEnter.OnNext(eventData);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            onExit.OnNext(eventData);
        }

        public IObservable<PointerEventData> OnPointerEnterAsObservable()
        {
            return onEnter;
        }

        public IObservable<PointerEventData> OnPointerExitAsObservable()
        {
            return onExit;
        }

        void OnDestroy()
        {
            onEnter.OnCompleted();
            onExit.OnCompleted();
        }
    }

    public static class ObservablePointerTriggerExtensions
    {
        static ObservablePointerEnterExitTrigger Trigger(Component component)
        {
            var trigger = component.GetComponent<ObservablePointerEnterExitTrigger>();
            return trigger != null ? trigger : component.gameObject.AddComponent<ObservablePointerEnterExitTrigger>();
        }

        public static IObservable<PointerEventData> OnPointerEnterAsObservable(this UIBehaviour component)
        {
            return Trigger(component).OnPointerEnterAsObservable();
        }

        public static IObservable<PointerEventData> OnPointerExitAsObservable(this UIBehaviour component)
        {
            return Trigger(component).OnPointerExitAsObservable();
        }
    }
}

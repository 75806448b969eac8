// Stand-in for UniRx's pointer down / up triggers: OnPointerDown/UpAsObservable through a trigger
// component that receives the pointer events sent to its GameObject.
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UniRx.Triggers
{
    public class ObservablePointerDownUpTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        readonly Subject<PointerEventData> onDown = new Subject<PointerEventData>();
        readonly Subject<PointerEventData> onUp = new Subject<PointerEventData>();

        public void OnPointerDown(PointerEventData eventData)
        {
            onDown.OnNext(eventData);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            onUp.OnNext(eventData);
        }

        public IObservable<PointerEventData> OnPointerDownAsObservable()
        {
            return onDown;
        }

        public IObservable<PointerEventData> OnPointerUpAsObservable()
        {
            return onUp;
        }

        void OnDestroy()
        {
            onDown.OnCompleted();
            onUp.OnCompleted();
        }
    }

    public static class ObservablePointerDownUpTriggerExtensions
    {
        static ObservablePointerDownUpTrigger Trigger(Component component)
        {
            var trigger = component.GetComponent<ObservablePointerDownUpTrigger>();
            return trigger != null ? trigger : component.gameObject.AddComponent<ObservablePointerDownUpTrigger>();
        }

        public static IObservable<PointerEventData> OnPointerDownAsObservable(this UIBehaviour component)
        {
            return Trigger(component).OnPointerDownAsObservable();
        }

        public static IObservable<PointerEventData> OnPointerUpAsObservable(this UIBehaviour component)
        {
            return Trigger(component).OnPointerUpAsObservable();
        }
    }
}

// Stand-in for UniRx's ObservableEventTrigger: a component that reports the pointer entering,
// leaving and clicking its GameObject as streams.
using System;
using UnityEngine.EventSystems;

namespace UniRx.Triggers
{
    public class ObservableEventTrigger : UnityEngine.MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
    {
        readonly Subject<PointerEventData> onEnter = new Subject<PointerEventData>();
        readonly Subject<PointerEventData> onExit = new Subject<PointerEventData>();
        readonly Subject<PointerEventData> onClick = new Subject<PointerEventData>();

        public void OnPointerEnter(PointerEventData eventData) { onEnter.OnNext(eventData); }

        public void OnPointerExit(PointerEventData eventData) { onExit.OnNext(eventData); }

        public void OnPointerClick(PointerEventData eventData) { onClick.OnNext(eventData); }

        public IObservable<PointerEventData> OnPointerEnterAsObservable() { return onEnter; }

        public IObservable<PointerEventData> OnPointerExitAsObservable() { return onExit; }

        public IObservable<PointerEventData> OnPointerClickAsObservable() { return onClick; }
    }
}

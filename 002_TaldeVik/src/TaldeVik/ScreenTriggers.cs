/*
 * Fires ScreenClickSignal for a tap but not for a drag. A press starts a per-frame check, and
 * while a mouse button or touch is held, any frame where the Mouse X or Mouse Y axis exceeds 0.4
 * in size cancels the click. Release, click and destruction all stop the check.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace TaldeVik
{
    public class ScreenClickSignal : Zenject.Signal<ScreenClickSignal>
    {
    }

    public class ScreenTriggers : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {
        [Inject] private readonly ScreenClickSignal screenClickSignal;

        /// <summary>
        /// Set on each press and cleared by movement; the click fires only if it is still true.
        /// </summary>
        private bool canTrigger = false;

        private IDisposable updateDisposable;

        public void OnPointerClick(PointerEventData eventData)
        {
            if (canTrigger)
            {
                screenClickSignal.Fire();
            }

            updateDisposable?.Dispose();
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            canTrigger = true;

            // Disposes of any check left from an earlier press, so only one runs at a time.
            updateDisposable?.Dispose();

            updateDisposable = Observable.EveryUpdate().Where(_ => Input.GetMouseButton(0) || Input.touchCount > 0).Subscribe(_ =>
            {
                var axisX = UnityEngine.Input.GetAxis("Mouse X");
                var axisY = UnityEngine.Input.GetAxis("Mouse Y");

                // The threshold applies to a single frame's axis delta, so a slow drag under 0.4
                // per frame still counts as a tap.
                if (Mathf.Abs(axisX) > 0.4f || Mathf.Abs(axisY) > .4f)
                {
                    canTrigger = false;
                }
            });
        }

        private void OnDestroy()
        {
            updateDisposable?.Dispose();
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            updateDisposable?.Dispose();
            
        }
    }
}

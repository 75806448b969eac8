/*
 * Forwards pointer clicks on this object to the callback set by Init, which must run before the
 * first click.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace TaldeVik.UI
{
    public class PointerClickHandler : MonoBehaviour, IPointerClickHandler
    {
        private Action callback;

        public void Init(Action callback)
        {
            this.callback = callback;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            callback();
        }
    }
}

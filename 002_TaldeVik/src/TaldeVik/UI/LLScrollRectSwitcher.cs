/*
 * Enables the referenced ScrollRect while the pointer is over this object and disables it when the
 * pointer leaves; if no ScrollRect is assigned, it only logs a message.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TaldeVik.Services;
using TaldeVik.Services.VrInput;

namespace TaldeVik.UI
{
    public class LLScrollRectSwitcher : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private ScrollRect _scrollRect;

        public void OnPointerEnter(PointerEventData eventData)
        {
            SetScrollRectEnabled(true);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            SetScrollRectEnabled(false);
        }

        private void SetScrollRectEnabled(bool isEnabled)
        {
            if (_scrollRect != null)
            {
                _scrollRect.enabled = isEnabled;
            }
            else
                Debug.Log("scroll rect is null");
        }
    }
}

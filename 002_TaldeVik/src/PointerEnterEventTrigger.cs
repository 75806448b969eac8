/*
 * Forwards pointer-enter events to a callback list set in the Inspector, passing the original
 * event data.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class PointerEnterEventTrigger : MonoBehaviour, IPointerEnterHandler
{
	[System.Serializable]
	public class TriggerEvent : UnityEvent<BaseEventData> {}

	[SerializeField] private TriggerEvent callback = null;

	public void OnPointerEnter(PointerEventData eventData)
	{
		// If no callback is serialized, the event is ignored.
		if (callback == null)
		{
			return;
		}

		callback.Invoke(eventData);
	}
}

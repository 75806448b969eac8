/*
 * Receives, each frame, the pointer resting on an object, raised through ExecuteEvents with
 * ExecuteEventsExtensions.PointerHoverHandler.
 */
using UnityEngine.EventSystems;

namespace TaldeVik.Services.VrInput
{
	public interface IPointerHoverHandler : IEventSystemHandler
	{
		void OnPointerHover(PointerEventData eventData);
	}
}

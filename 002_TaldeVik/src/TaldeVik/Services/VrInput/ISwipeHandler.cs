/*
 * Receives swipes raised through ExecuteEvents with ExecuteEventsExtensions.SwipeHandler.
 */
using UnityEngine.EventSystems;

namespace TaldeVik.Services.VrInput
{
	public interface ISwipeHandler : IEventSystemHandler
	{
		void OnSwipe(VrEventData eventData);
	}
}

/*
 * Supplies cached delegates that Unity's ExecuteEvents can use to dispatch swipe and hover events
 * to components implementing ISwipeHandler or IPointerHoverHandler. Each property creates its
 * delegate on first read and returns the same one afterwards. Swipe dispatch requires the event
 * data to be a VrEventData, while hover dispatch accepts any PointerEventData.
 */
using UnityEngine.EventSystems;

namespace TaldeVik.Services.VrInput
{
	public static class ExecuteEventsExtensions
	{
		private static ExecuteEvents.EventFunction<ISwipeHandler> swipeHandler;

		public static ExecuteEvents.EventFunction<ISwipeHandler> SwipeHandler
		{
			get
			{
				if (swipeHandler == null)
				{
					swipeHandler = ExecuteSwipe;
				}
				return swipeHandler;
			}
		}

		private static ExecuteEvents.EventFunction<IPointerHoverHandler> pointerHoverHandler;

		public static ExecuteEvents.EventFunction<IPointerHoverHandler> PointerHoverHandler
		{
			get
			{
				if (pointerHoverHandler == null)
				{
					pointerHoverHandler = ExecuteHover;
				}
				return pointerHoverHandler;
			}
		}

		/// <summary>
		/// ValidateEventData casts the shared BaseEventData to VrEventData, so swipe events must be
		/// raised with VrEventData.
		/// </summary>
		private static void ExecuteSwipe(ISwipeHandler handler, BaseEventData eventData)
		{
			handler.OnSwipe(ExecuteEvents.ValidateEventData<VrEventData>(eventData));
		}
	
		private static void ExecuteHover(IPointerHoverHandler handler, BaseEventData eventData)
		{
			handler.OnPointerHover(ExecuteEvents.ValidateEventData<PointerEventData>(eventData));
		}
	}
}

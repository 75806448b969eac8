/*
 * Extends Unity's pointer event data with VR input state: the device pointer, touch phase flags
 * and positions, swipe direction and scroll tracking. It has no logic of its own, and the
 * properties are filled in by whatever raises the events.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace TaldeVik.Services.VrInput
{
	public class VrEventData : PointerEventData
	{
		public VrEventData(EventSystem eventSystem)
			: base(eventSystem)
		{
		}

		public GameObject PreviousObject { get; set; }

		public Vector2 MousePosition { get; set; }

		public IVrDevicePointer PointerDevice { get; set; }


		public bool IsTouchDown { get; set; }

		public bool IsTouching { get; set; }

		public bool IsTouchUp { get; set; }

		public SwipeDirection SwipeDirection { get; set; }

		public Vector2 TouchPosition { get; set; }

		public Vector2 TouchDownPosition { get; set; }

		/// <summary>
		/// EligibleForScroll and LastScroll are plain storage and are not linked to each other
		/// inside this class.
		/// </summary>
		public bool EligibleForScroll { get; set; }
		public Vector2 LastScroll { get; set; }
	}
}

/*
 * Instantiates a pin's UI prefab through the Zenject container under the pin's transform, then
 * calls Reset on the new instance's transform.
 */
using TaldeVik.Utils;
using System;
using UnityEngine;
using Zenject;

namespace TaldeVik.Environment.Factories
{
	public class UiPinFactory : IFactory<POVStadiumView.UIPin, GameObject>, IDisposable
	{
		private readonly DiContainer container;

		public UiPinFactory(DiContainer container)
		{
			this.container = container;
		}
		public GameObject Create(POVStadiumView.UIPin uiPin)
		{
			// With no prefab set, an error is logged and an empty GameObject is returned, so
			// Create never returns null.
			if (uiPin.uiPrefab == null)
			{
				Debug.LogError("Prefab is not set for uiPin: " + uiPin.pin.name);
				return new GameObject();
			}

			var instance = container.InstantiatePrefab(uiPin.uiPrefab, uiPin.pin);
			instance.transform.Reset();
			return instance;
		}

		public void Dispose()
		{
		}
	}
}

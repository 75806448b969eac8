/*
 * Relays a click's analytics key to any static listeners, doing nothing when none are subscribed.
 */
using System;
using UnityEngine;

namespace AssetBundles.Customization
{
	public class ClickableAnalytics : MonoBehaviour 
	{
		public static event Action<string> OnClickedAnalytics;

		public void Click(string analyticsEventKey)
		{
			if (OnClickedAnalytics == null) { return; }
			OnClickedAnalytics(analyticsEventKey);
		}
	}
}

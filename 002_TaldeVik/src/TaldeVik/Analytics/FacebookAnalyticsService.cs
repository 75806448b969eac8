/*
 * Forwards analytics events to the Facebook SDK as app events, merging numeric and string data
 * into one parameter dictionary. Events are dropped while the SDK is not initialized, and null or
 * empty strings are reported and left out. Exceptions from the SDK are logged instead of thrown.
 */
using UnityEngine;
using System.Collections.Generic;

namespace TaldeVik.Analytics
{
	public class FacebookAnalyticsService : IAnalyticsService
	{
		public bool IsInitialized
		{
			get
			{
				return Facebook.Unity.FB.IsInitialized;
			}
		}

		public void SendEvent(AnalyticsEvent analyticsEvent)
		{
			if (Facebook.Unity.FB.IsInitialized == false)
			{
				return;
			}
			var eventDictionary = new Dictionary<string, object>();
			foreach (var keyValuePair in analyticsEvent.NumericData)
			{
				eventDictionary[keyValuePair.Key] = keyValuePair.Value;
			}

			// String entries are written after numeric ones, so on a shared key the string value
			// wins.
			foreach (var keyValuePair in analyticsEvent.StringData)
			{
				if (!string.IsNullOrEmpty(keyValuePair.Value))
				{
					eventDictionary[keyValuePair.Key] = keyValuePair.Value;
				}
				else
				{
					AnalyticsManager.PrintInvalidDataError(analyticsEvent.Name, keyValuePair.Key);
				}
			}
			try
			{
				Facebook.Unity.FB.LogAppEvent(analyticsEvent.Name, parameters: eventDictionary);
			}
			catch (System.Exception exception)
			{
				Debug.LogError(exception);
			}
		}
	}
}

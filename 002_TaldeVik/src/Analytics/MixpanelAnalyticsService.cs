/*
 * Sends analytics events to Mixpanel. SendEvent copies an event's string and numeric data into one
 * Mixpanel property set and tracks that set under the event's name. It returns without calling
 * Mixpanel while the build configuration has no Mixpanel app ID. IsInitialized is always true, so
 * callers never wait on it.
 */
using TaldeVik.Analytics;
using UnityEngine;
using TaldeVik;
using TaldeVik.Configuration;
using System.Collections.Generic;

namespace Analytics
{
    public class MixpanelAnalyticsService : IAnalyticsService
    {
        public MixpanelAnalyticsService()
        {
        }

        public bool IsInitialized => true;

        public void SendEvent(AnalyticsEvent analyticsEvent)
        {
            // Don't call mixpanel methods (regardless of whether Autotrack is enabled or disabled) unless an AppID is set
            if (string.IsNullOrEmpty(ConfigurationManager.BuildConfiguration.MixpanelAppId))
            {
                return;
            }

            mixpanel.Value customEventProperties = new mixpanel.Value();

            foreach (KeyValuePair<string, string> item in analyticsEvent.StringData)
            {
                customEventProperties[item.Key] = item.Value;
            }

            // String and numeric entries share one property set, and numeric entries are written
            // second, so a key present in both ends up with the numeric value.
            foreach (KeyValuePair<string, double> item in analyticsEvent.NumericData)
            {
                customEventProperties[item.Key] = item.Value;
            }
            
            Debug.Log("Tracking Mixpanel event: " + analyticsEvent.ToString());
            mixpanel.Mixpanel.Track(analyticsEvent.Name, customEventProperties);
        }
    }
}

/*
 * Turns clicks reported by ClickableAnalytics into analytics events. The click key is split on
 * ';': the first part names the event, and the optional second part, when not empty, is added as
 * ProductName. An empty event name logs an error and sends nothing. The handler is attached in the
 * constructor and detached by Dispose.
 */
using System;
using AssetBundles.Customization;
using UnityEngine;
using Zenject;

namespace TaldeVik.Analytics
{
    public class InteractibleAnalytics : IDisposable
    {
        [Inject] private IAnalyticsManager analytics;

        public InteractibleAnalytics()
        {
            ClickableAnalytics.OnClickedAnalytics += LogEvent_InteractibleInteracted;
        }

        private void LogEvent_InteractibleInteracted(string analyticsEventKey)
        {
            // For example, "Clicked;Shoes" gives event Clicked with ProductName Shoes, "Clicked"
            // gives the event alone, and ";Shoes" is rejected.
            var analyticStrings = analyticsEventKey.Split(';');

            if (analyticStrings.Length > 0)
            {
                var eventName = analyticStrings[0];

                if (!String.IsNullOrEmpty(eventName))
                {
                    var analyticEvent = new AnalyticsEvent(eventName);

                    if (analyticStrings.Length > 1)
                    {
                        var productName = analyticStrings[1];

                        if (!String.IsNullOrEmpty(productName))
                        {
                            analyticEvent.AddData("ProductName", productName);
                        }
                    }

                    analytics.LogEvent(analyticEvent);
                }
                else
                {
                    Debug.LogError("The Product Placement is missing the Analytics Event Name.");
                }
            }
        }

        public void Dispose()
        {
            ClickableAnalytics.OnClickedAnalytics -= LogEvent_InteractibleInteracted;
        }
    }
}

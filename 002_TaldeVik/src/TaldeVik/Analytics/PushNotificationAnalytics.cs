/*
 * Logs AcceptPushNotification when the push notifications controller reports that the user opted
 * in, and CancelPushNotification when the user opted out; neither event carries extra data. Both
 * handlers are attached in the constructor and detached by Dispose. While subscribed, the
 * controller's events hold a reference to this object, so it stays reachable until Dispose runs.
 */
using System;
using UnityEngine;
using TaldeVik.Analytics;
using TaldeVik.PushNotifications;

namespace TaldeVik.Analytics
{
    public class PushNotificationAnalytics : IDisposable
    {
        private readonly IAnalyticsManager analytics;
        private readonly IPushNotificationsController pushNotificationsController;

        public PushNotificationAnalytics(IAnalyticsManager analytics, IPushNotificationsController pushNotificationsController)
        {
            this.analytics = analytics;
            this.pushNotificationsController = pushNotificationsController;
            
            pushNotificationsController.onUserOptedIn += HandleOnUserOptedIn;
            pushNotificationsController.onUserOptedOut += HandleOnUserOptedOut;
        }

        void HandleOnUserOptedIn()
        {
            var analyticEvent = new AnalyticsEvent("AcceptPushNotification");
            analytics.LogEvent(analyticEvent);
        }

        void HandleOnUserOptedOut()
        {
            var analyticEvent = new AnalyticsEvent("CancelPushNotification");
            analytics.LogEvent(analyticEvent);
        }

        public void Dispose()
        {
            pushNotificationsController.onUserOptedIn -= HandleOnUserOptedIn;
            pushNotificationsController.onUserOptedOut -= HandleOnUserOptedOut;
        }
    }
}

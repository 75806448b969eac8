/*
 * The push-notification provider (OneSignalManager or LocalyticsManager, chosen by
 * PushNotificationsInstaller): opt-in events for analytics, the opt-in state, the debug
 * panel's commands, and the local reminder a content tile schedules.
 */
using System;

namespace TaldeVik.PushNotifications
{
    public interface IPushNotificationsController
    {
        event Action onUserOptedIn;
        event Action onUserOptedOut;

        void SubscribeToPushNotification();
        bool AreNotificationsActivated();
        void SendTestNotification();
        string GetUserId();
        void SendLocalNotification(DateTime scheduledTime, string title, string body, string gameId = null);
    }
}

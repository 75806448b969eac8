/*
 * The push-notification provider (OneSignalManager or LocalyticsManager, chosen by
 * PushNotificationsInstaller): opt-in events for analytics, the opt-in state, and the debug
 * panel's commands.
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
    }
}

/*
 * Implements the push-notification controller on top of the Localytics Unity plugin and a native
 * Android class, with nearly every public action gated by the build configuration's Localytics
 * flag. Subscribing, checking activation and checking opt-out each run the full setup sequence
 * first and then make their own call. The opt-in and opt-out events are raised only from
 * SubscribeToPushNotification and OptOut.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

namespace TaldeVik.PushNotifications
{
    public class LocalyticsManager : IPushNotificationsController
    {
		/// <summary>
		/// Handle to a static native Java class; its Initialization and RegisterToPush methods are
		/// called through CallStatic.
		/// </summary>
		private AndroidJavaClass localyticsAndroid = new AndroidJavaClass("com.dalnetec.localytics.Config");

        private bool _isInitialized = false;

        public event Action onUserOptedIn;
        public event Action onUserOptedOut;

        public LocalyticsManager()
        {
        }

		/// <summary>
		/// Runs on each call from the public methods, so the native initialization, session open
		/// and upload repeat every time; the customer id is set to the device's unique identifier,
		/// which GetUserId later returns.
		/// </summary>
		private void SetupLocalytics()
		{
            if (!TaldeVik.Configuration.ConfigurationManager.BuildConfiguration.Localytics)
                return;			

			localyticsAndroid.CallStatic("Initialization");

			LocalyticsUnity.Localytics.CustomerId = SystemInfo.deviceUniqueIdentifier;
			LocalyticsUnity.Localytics.LoggingEnabled = true;
			LocalyticsUnity.Localytics.RegisterForAnalyticsEvents();
			LocalyticsUnity.Localytics.RegisterForMessagingEvents();

			LocalyticsUnity.Localytics.TagEvent("Localytics is setup");
			LocalyticsUnity.Localytics.OpenSession();
			LocalyticsUnity.Localytics.Upload();
			LocalyticsUnity.Localytics.ClearInAppMessageDisplayActivity();
		}

        public void SubscribeToPushNotification()
        {
            if (!TaldeVik.Configuration.ConfigurationManager.BuildConfiguration.Localytics)
                return;
			
			SetupLocalytics();

			// Registration happens after setup, and the opt-in event is raised as soon as the
			// native call returns, without waiting for any registration result.
			localyticsAndroid.CallStatic("RegisterToPush");
            onUserOptedIn?.Invoke();
        }

        public bool AreNotificationsActivated()
        {
            if (!TaldeVik.Configuration.ConfigurationManager.BuildConfiguration.Localytics)
                return false;
			
			SetupLocalytics();
            // Both conditions must hold: notifications not disabled and a push registration id
            // present, so a null or empty id counts as not activated.
            return !LocalyticsUnity.Localytics.NotificationsDisabled && !string.IsNullOrEmpty(LocalyticsUnity.Localytics.PushRegistrationId);
        }

        public bool IsOptedOut()
        {
            if (!TaldeVik.Configuration.ConfigurationManager.BuildConfiguration.Localytics)
                return false;
			
			SetupLocalytics();
			
			return LocalyticsUnity.Localytics.OptedOut;
        }

        /// <summary>
        /// Only raises the event; no Localytics state is changed, and it runs even when the
        /// Localytics flag is off.
        /// </summary>
        public void OptOut()
        {
            onUserOptedOut?.Invoke();
        }

        public void ClearAllNotificationsBadges()
        {
            if (!TaldeVik.Configuration.ConfigurationManager.BuildConfiguration.Localytics)
                return;
            
            LocalyticsUnity.Localytics.ClearInAppMessageDisplayActivity();
        }

        public void SendTestNotification()
        {
        }

        //localnotifications
        public void SendLocalNotification(DateTime scheduledTime, string title, string body, string gameId = null)
        {

        }

        /// <summary>
        /// Skips the flag check and setup, so it returns the device identifier only once
        /// SetupLocalytics has assigned it.
        /// </summary>
        public string GetUserId()
        {
            return LocalyticsUnity.Localytics.CustomerId;
        }
    }
}

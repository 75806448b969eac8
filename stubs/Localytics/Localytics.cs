// Stand-in for the Localytics Unity SDK (namespace LocalyticsUnity): no push registration and no
// upload here; tagged events are kept in a list, as an analytics sink.
using System.Collections.Generic;

namespace LocalyticsUnity
{
    public static class Localytics
    {
        /// <summary>Every TagEvent call, in order.</summary>
        public static readonly List<string> TaggedEvents = new List<string>();

        static Localytics()
        {
            UnityEngine.EngineLoop.ResetHooks += () =>
            {
                TaggedEvents.Clear();
                CustomerId = null;
                SessionOpen = false;
            };
        }

        public static string CustomerId { get; set; }
        public static bool LoggingEnabled { get; set; }
        public static bool SessionOpen { get; private set; }

        public static bool NotificationsDisabled { get { return false; } }
        public static string PushRegistrationId { get { return null; } }
        public static bool OptedOut { get { return false; } }

        public static void RegisterForAnalyticsEvents()
        {
        }

        public static void RegisterForMessagingEvents()
        {
        }

        public static void TagEvent(string eventName)
        {
            TaggedEvents.Add(eventName);
        }

        public static void OpenSession()
        {
            SessionOpen = true;
        }

        public static void Upload()
        {
        }

        public static void ClearInAppMessageDisplayActivity()
        {
        }
    }
}

// Stand-in for Amazon.MobileAnalytics.MobileAnalyticsManager: an analytics sink that keeps the
// recorded events and the session state in memory instead of sending them.
using System;
using System.Collections.Generic;
using Amazon.CognitoIdentity;

namespace Amazon.MobileAnalytics.MobileAnalyticsManager
{
    public class CustomEvent
    {
        public string EventType { get; private set; }
        public readonly Dictionary<string, string> Attributes = new Dictionary<string, string>();
        public readonly Dictionary<string, double> Metrics = new Dictionary<string, double>();

        public CustomEvent(string eventType)
        {
            EventType = eventType;
        }

        public void AddAttribute(string attributeName, string attributeValue)
        {
            Attributes[attributeName] = attributeValue;
        }

        public void AddMetric(string metricName, double metricValue)
        {
            Metrics[metricName] = metricValue;
        }
    }

    public class MobileAnalyticsErrorEventArgs : EventArgs
    {
        public string ErrorMessage { get; private set; }
        public Exception Exception { get; private set; }

        public MobileAnalyticsErrorEventArgs(string errorMessage, Exception exception)
        {
            ErrorMessage = errorMessage;
            Exception = exception;
        }
    }

    public class MobileAnalyticsManager
    {
        static readonly Dictionary<string, MobileAnalyticsManager> instances = new Dictionary<string, MobileAnalyticsManager>();

        public string AppId { get; private set; }
        public CognitoAWSCredentials Credentials { get; private set; }
        public RegionEndpoint Region { get; private set; }
        public bool SessionPaused { get; private set; }

        /// <summary>Every event given to RecordEvent, in order.</summary>
        public readonly List<CustomEvent> RecordedEvents = new List<CustomEvent>();

        public event EventHandler<MobileAnalyticsErrorEventArgs> MobileAnalyticsErrorEvent;

        static MobileAnalyticsManager()
        {
            UnityEngine.EngineLoop.ResetHooks += () => instances.Clear();
        }

        MobileAnalyticsManager(string appId, CognitoAWSCredentials credentials, RegionEndpoint region)
        {
            AppId = appId;
            Credentials = credentials;
            Region = region;
        }

        public static MobileAnalyticsManager GetOrCreateInstance(string appId, CognitoAWSCredentials credentials, RegionEndpoint region)
        {
            if (appId == null) throw new ArgumentNullException("appId");
            MobileAnalyticsManager manager;
            if (!instances.TryGetValue(appId, out manager))
            {
                manager = new MobileAnalyticsManager(appId, credentials, region);
                instances[appId] = manager;
            }
            return manager;
        }

        public void RecordEvent(CustomEvent customEvent)
        {
            if (customEvent == null)
            {
                var handler = MobileAnalyticsErrorEvent;
                if (handler != null) handler(this, new MobileAnalyticsErrorEventArgs("The event is null.", null));
                return;
            }
            RecordedEvents.Add(customEvent);
        }

        public void PauseSession()
        {
            SessionPaused = true;
        }

        public void ResumeSession()
        {
            SessionPaused = false;
        }
    }
}

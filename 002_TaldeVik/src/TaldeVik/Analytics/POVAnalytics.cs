/*
 * Logs PovEntered and PovExited for the videos of the current content. Initialize subscribes to
 * the provider's current content video, and each non-null change first closes the provider's
 * previous video, then opens the new one and stamps the entry time. Focus stop and start close and
 * reopen the current video while both content and video are set. A bool records whether an enter
 * is open. An exit without one is still logged, with an error. Dispose releases the subscription
 * and the focus handlers.
 */
using System;
using TaldeVik.Environment;
using UniRx;
using UnityEngine;
using Zenject;

namespace TaldeVik.Analytics
{
    public class POVAnalytics : IDisposable, IInitializable
    {
        public class Events
        {
            public const string PovEntered = "PovEntered";
            public const string PovExited = "PovExited";
        }

        public const string PovUidFormat = "{0}-{1}";

        private float _timePovEntered;
        private bool _povEntered;
        private IDisposable _contentVideoSubscription;

        [Inject] private EnvironmentProvider environmentProvider;
        [Inject] private IAnalyticsManager analytics;

        public POVAnalytics() {}

        /// <summary>
        /// The subscriptions are set up here, after Zenject injection, because the injected fields
        /// are still null inside the constructor.
        /// </summary>
        public void Initialize()
        {
            _contentVideoSubscription = environmentProvider.CurrentContentVideo
                .Where(contentVideo => contentVideo != null)
                .Subscribe((env) =>
                           {
                               if (environmentProvider.PreviousContentVideo != null)
                               {
                                   // The exit uses the previous video's own ContentId, so it is
                                   // attributed to the game it belonged to even if the current
                                   // content has already changed.
                                   HandlePovExited(environmentProvider.PreviousContentVideo);
                               }

                               HandlePovEntered(env);
                           });
            
            SessionAnalytics.onFocusSessionStart += HandleFocusSessionStart;
            SessionAnalytics.onFocusSessionStop += HandleFocusSessionStop;
        }

        void HandleFocusSessionStart()
        {
            // Both values are needed to build the IDs; if either is missing, no event is sent.
            if (environmentProvider.CurrentContent.Value != null && environmentProvider.CurrentContentVideo.Value != null)
            {
                var gameID = environmentProvider.CurrentContent.Value.id;
                var povID = environmentProvider.CurrentContentVideo.Value.VideoId;
                LogEvent_PovEntered(gameID, povID);
            }
        }

        void HandleFocusSessionStop(bool modeSwitchPause)
        {
            if (environmentProvider.CurrentContent.Value != null && environmentProvider.CurrentContentVideo.Value != null)
            {
                var gameID = environmentProvider.CurrentContent.Value.id;
                var povID = environmentProvider.CurrentContentVideo.Value.VideoId;
                LogEvent_PovExited(gameID, povID, modeSwitchPause);
            }
        }

        private void HandlePovEntered(Data.Repositories.ContentVideo pov)
        {
            if (environmentProvider.CurrentContent.Value != null)
            {
                var gameID = environmentProvider.CurrentContent.Value.id;
                LogEvent_PovEntered(gameID, pov.VideoId);
            }
        }

        private void HandlePovExited(Data.Repositories.ContentVideo pov)
        {
            if (pov.ContentId != null)
            {
                var gameID = pov.ContentId;
                LogEvent_PovExited(gameID, pov.VideoId);
            }
        }

        private void LogEvent_PovEntered(string gameID, string povID)
        {
            // Entering again before an exit overwrites the start time, so the next exit measures
            // from the latest enter.
            this._povEntered = true;
            this._timePovEntered = Time.realtimeSinceStartup;

            var analyticEvent = new AnalyticsEvent(Events.PovEntered);
            analyticEvent.AddData("GameID", gameID);
            analyticEvent.AddData("PovID", povID);

            this.analytics.LogEvent(analyticEvent);
        }

        private void LogEvent_PovExited(string gameID, string povID, bool modeSwitchPause = false)
        {
            // This only logs an error; the event still goes out. With no enter ever recorded, the
            // start time is 0, so TimeSpent equals the seconds since startup.
            if (!_povEntered)
            {
                Debug.LogError($"[Analytics] Pov entered was not logged before this event was called. Data may not be accurate.");
            }

            var analyticEvent = new AnalyticsEvent(Events.PovExited);
            analyticEvent.AddData("GameID", gameID);
            analyticEvent.AddData("PovID", povID);
            analyticEvent.AddData("TimeSpent",
                                  Time.realtimeSinceStartup - this._timePovEntered);
            if (modeSwitchPause)
            {
                analyticEvent.AddData("Platform", SessionAnalytics.modeSwitchPreviousPlatformName);
            }
                                  
            this.analytics.LogEvent(analyticEvent);
            this._povEntered = false;
        }

        public void Dispose()
        {
            _contentVideoSubscription?.Dispose();
            SessionAnalytics.onFocusSessionStart -= HandleFocusSessionStart;
            SessionAnalytics.onFocusSessionStop -= HandleFocusSessionStop;
        }
    }
}

/*
 * Logs play and stop events for content tagged with the "callsign" keyword. It also logs social
 * enter and exit events while such content plays, and room change notification events when asked.
 * Initialize wires up the current content stream, the focus session events and the social login
 * and logout listeners; Dispose removes them all. zentatiaVideoPlayed makes play and stop
 * alternate, socialLoggedIn decides whether play and stop also open and close a social span, and
 * lastVideoPlayed with its timestamp supplies the stop event's data. Every event carries a string
 * built by Attribute.GenerateGenericString from the content's identifiers.
 */
using System;
using System.Linq;
using TaldeVik.Environment;
using UniRx;
using UnityEngine;
using Zenject;

namespace TaldeVik.Analytics
{
    public class ZENTATIAAnalytics : IInitializable, IDisposable
    {
        public class Events
        {
            public const string VideoPlayed = "ZENTATIAVideoPlayed";
            public const string VideoStopped = "ZENTATIAVideoStopped";
        }
        
        /// <summary>
        /// GetAdditionalVideoDataAsJson fills this class. A field stays null when the content has
        /// no matching value, for example when no text asset has the title key.
        /// </summary>
        private class AdditionalZENTATIAVideoData
        {
            // For easier deserialization on Analytics' side, we have to use Pascal casing here.
            public string Callsign;
            public string ProgramId;
            public string ProgramTitle; // cdi-title-a
            public string FoxBroadcastingTeamId;
            public string FoxSportId;
            public string FoxLeagueId;
            public string EventId;
        }
        
        /// <summary>
        /// This is set when callsign content starts, from a content change or a focus start, and
        /// the stop event reads it for TimeSpent.
        /// </summary>
        private float lastVideoPlayedTimestamp;
        private Data.Content lastVideoPlayed;
        private CompositeDisposable disposables = new CompositeDisposable();

        [Inject] private IEnvironmentProvider environmentProvider;
        [Inject] private IAnalyticsManager analytics;

        private bool zentatiaVideoPlayed;
        /// <summary>
        /// This follows the last login response or logout, independent of any video; a successful
        /// login while a video plays opens the social span at once.
        /// </summary>
        private bool socialLoggedIn;
        /// <summary>
        /// This marks the start of the current social span; for example, an enter at 50 s and an
        /// exit at 80 s give TimeSpent 30.
        /// </summary>
        private float socialEnterTime;


        public ZENTATIAAnalytics()
        {
        }

        public void Initialize()
        {
            // The subscription fires for the current value and for each later change. Null values
            // are filtered out, so leaving content does not stop the video through this path.
            environmentProvider.CurrentContent
                .Where(currentContent => currentContent != null)
                .Subscribe(HandleCurrentVideo)
                .AddTo(disposables);

            SessionAnalytics.onFocusSessionStart += HandleFocusSessionStart;
            SessionAnalytics.onFocusSessionStop += HandleFocusSessionStop;

            // social stuff
            EventManager.AddListener<Social.FacebookLoginResponseEventArgs>(TaldeVik.Events.RECEIVED_LOGIN_RESPONSE_FROM_FB, HandleLoginResponseFromSocial);
            EventManager.AddListener<EventArgs>(TaldeVik.Events.USER_LOGGED_OUT_OF_FB, HandleLogoutFromSocial);
        }

        public void Dispose()
        {
            disposables.Dispose();

            SessionAnalytics.onFocusSessionStart -= HandleFocusSessionStart;
            SessionAnalytics.onFocusSessionStop -= HandleFocusSessionStop;

            EventManager.RemoveListener<Social.FacebookLoginResponseEventArgs>(TaldeVik.Events.RECEIVED_LOGIN_RESPONSE_FROM_FB, HandleLoginResponseFromSocial);
            EventManager.RemoveListener<EventArgs>(TaldeVik.Events.USER_LOGGED_OUT_OF_FB, HandleLogoutFromSocial);
        }

        #region Social

        private void HandleLoginResponseFromSocial(object sender, Social.FacebookLoginResponseEventArgs e)
        {
            // A failed login changes nothing, so an earlier successful login still counts.
            if (e.IsSuccess)
            {
                socialLoggedIn = true;

                if (this.zentatiaVideoPlayed)
                {
                    LogEvent_EnterRSNSocial();
                }
            }
        }

        private void HandleLogoutFromSocial(object sender, EventArgs e)
        {
            socialLoggedIn = false;

            // The exit is logged whenever a video is playing, and its time is measured from the
            // last recorded social enter time.
            if (this.zentatiaVideoPlayed)
            {
                LogEvent_ExitRSNSocial();
            }
        }

        private void LogEvent_EnterRSNSocial()
        {
            socialEnterTime = Time.realtimeSinceStartup;
            var analyticEvent = new AnalyticsEvent("EnterRSNSocial");
            analyticEvent.AddData("GenericStringValue", GetAdditionalVideoDataAsJson(lastVideoPlayed));

            analytics.LogEvent(analyticEvent);
        }

        private void LogEvent_ExitRSNSocial()
        {
            var analyticEvent = new AnalyticsEvent("ExitRSNSocial");
            analyticEvent.AddData("GenericStringValue", GetAdditionalVideoDataAsJson(lastVideoPlayed));
            analyticEvent.AddData("TimeSpent", Time.realtimeSinceStartup - socialEnterTime);

            analytics.LogEvent(analyticEvent);
        }

        #endregion

        #region ZENTATIA video

        private void HandleFocusSessionStart()
        {
            var currentVideo = environmentProvider.CurrentContent.Value;

            // Unlike HandleCurrentVideo, this does not update lastVideoPlayed, so the stop that
            // follows reports the content saved at the last content change.
            if (currentVideo != null && currentVideo.HasKeyword("callsign"))
            {
                ZENTATIAVideoPlayed(currentVideo);

                lastVideoPlayedTimestamp = Time.realtimeSinceStartup;
            }
        }

        private void HandleFocusSessionStop(bool modeSwitchPause)
        {
            var currentVideo = environmentProvider.CurrentContent.Value;

            // Any non-null content triggers a stop; ZENTATIAVideoStopped ignores the call if no
            // play is open.
            if (currentVideo != null)
            {
                ZENTATIAVideoStopped(modeSwitchPause);
            }
        }

        private void HandleCurrentVideo(Data.Content currentVideo)
        {
            // LogEvent_ZENTATIAVideoStop for previous video, if we're switching between two rooms with different VODs
            if (lastVideoPlayed != null && lastVideoPlayed.id != currentVideo.id)
            {
                // This runs only when the ID differs. If the same callsign content is emitted
                // again, no stop is logged, the timestamp and lastVideoPlayed are reset, and the
                // start is rejected as a repeat because the flag is still set.
                ZENTATIAVideoStopped();
            }

            if (currentVideo.HasKeyword("callsign"))
            {
                lastVideoPlayedTimestamp = Time.realtimeSinceStartup;
                lastVideoPlayed = currentVideo;

                ZENTATIAVideoPlayed(currentVideo);
            }
        }

        private void ZENTATIAVideoPlayed(Data.Content currentVideo)
        {
            if (zentatiaVideoPlayed)
            {
                Debug.LogWarning("[Analytics] ZENTATIA video stopped has not been called yet. Ignoring this start event.");
                return;
            }

            this.zentatiaVideoPlayed = true;

            // When the user is already logged in, the social enter is logged before the play
            // event.
            if (socialLoggedIn)
            {
                LogEvent_EnterRSNSocial();
            }

            var analyticEvent = new AnalyticsEvent(Events.VideoPlayed);
            analyticEvent.AddData("GenericStringValue", GetAdditionalVideoDataAsJson(currentVideo));
            analyticEvent.AddData("VodID", currentVideo.GetContentID());

            analytics.LogEvent(analyticEvent);
        }

        private void ZENTATIAVideoStopped(bool modeSwitchPause = false)
        {
            if (!zentatiaVideoPlayed)
            {
                Debug.LogWarning("[Analytics] ZENTATIA video started has not been called yet. Ignoring this stop event.");
                return;
            }

            // The flag is cleared before the checks below, so a stop with no lastVideoPlayed still
            // ends the play span, only without a VideoStopped event.
            this.zentatiaVideoPlayed = false;

            if (socialLoggedIn)
            {
                LogEvent_ExitRSNSocial();
            }

            if (lastVideoPlayed != null)
            {
                var analyticEvent = new AnalyticsEvent(Events.VideoStopped);
                analyticEvent.AddData("GenericStringValue", GetAdditionalVideoDataAsJson(lastVideoPlayed));
                analyticEvent.AddData("VodID", lastVideoPlayed.GetContentID());
                analyticEvent.AddData("TimeSpent", Time.realtimeSinceStartup - lastVideoPlayedTimestamp);
                if (modeSwitchPause)
                {
                    analyticEvent.AddData("Platform", SessionAnalytics.modeSwitchPreviousPlatformName);
                }

                analytics.LogEvent(analyticEvent);
            }
        }

        /// <summary>
        /// Each of the three room change methods logs one event for the target content without
        /// touching the play or social state; a null target only logs an error.
        /// </summary>
        public void RoomChangeNotificationAccepted(Data.Content targetVideo)
        {
            if (targetVideo == null)
            {
                Debug.LogError("targetVideo is null");
                return;
            }

            var analyticEvent = new AnalyticsEvent("ZENTATIARoomChangeNotificationAccepted");
            analyticEvent.AddData("GenericStringValue", GetAdditionalVideoDataAsJson(targetVideo));
            analyticEvent.AddData("VodID", targetVideo.GetContentID());
            analytics.LogEvent(analyticEvent);
        }

        public void RoomChangeNotificationRaised(Data.Content targetVideo)
        {
            if (targetVideo == null)
            {
                Debug.LogError("targetVideo is null");
                return;
            }

            var analyticEvent = new AnalyticsEvent("ZENTATIARoomChangeNotificationRaised");
            analyticEvent.AddData("GenericStringValue", GetAdditionalVideoDataAsJson(targetVideo));
            analyticEvent.AddData("VodID", targetVideo.GetContentID());
            analytics.LogEvent(analyticEvent);
        }

        public void RoomChangeNotificationRejected(Data.Content targetVideo)
        {
            if (targetVideo == null)
            {
                Debug.LogError("targetVideo is null");
                return;
            }

            var analyticEvent = new AnalyticsEvent("ZENTATIARoomChangeNotificationRejected");
            analyticEvent.AddData("GenericStringValue", GetAdditionalVideoDataAsJson(targetVideo));
            analyticEvent.AddData("VodID", targetVideo.GetContentID());
            analytics.LogEvent(analyticEvent);
        }

        /// <summary>
        /// A null video gives an empty string and an error log, so the caller's event is still
        /// sent. ProgramTitle comes from the first text asset keyed "cdi-title-a" and stays null
        /// when text_assets is null or has no such key.
        /// </summary>
        private static string GetAdditionalVideoDataAsJson(Data.Content video)
        {
            if (video == null)
            {
                Debug.LogError("video is null");
                return string.Empty;
            }

            var videoData = new AdditionalZENTATIAVideoData();
            videoData.Callsign = video.GetCallsign();
            videoData.ProgramId = video.GetProgramId();
            videoData.ProgramTitle = video.text_assets?.FirstOrDefault(asset => asset.key == "cdi-title-a")?.text;
            videoData.FoxBroadcastingTeamId = video.GetFoxBroadcastingTeamId();
            videoData.FoxLeagueId = video.GetFoxLeagueId();
            videoData.FoxSportId = video.GetFoxSportId();
            videoData.EventId = video.GetEventId();
            
            return Attribute.GenerateGenericString(videoData);
        }

        #endregion
    }
}

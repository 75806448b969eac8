/*
 * Logs GameEntered and GameExited around each stretch spent in non-null content from the
 * environment provider, and around focus loss and regain while in content. One flag forces enter
 * and exit to alternate. Each enter saves the content ID, room type and start time that the
 * following exit reports. The static context strings label the next event and are passed to
 * AnalyticsManager.SanitizeContext after use. An event whose context fails ContextIsValid is
 * dropped without changing the flag.
 */
using System;
using TaldeVik.Environment;
using TaldeVik.Social.Matchmaking;
using UniRx;
using UnityEngine;

namespace TaldeVik.Analytics
{
    public class GameAnalytics : IDisposable
    {
        CompositeDisposable disposables;
        private float timeGameEntered;
        private bool gameEnteredFlag = false; // Ensure GameEntered/GameExited are always called alternately.
        private string previousGameId;
        private string previousRoomType;
        public static string GameEnteredContext = "NoContext";
        public static string GameExitedContext = "NoContext";
        readonly TaldeVik.Environment.EnvironmentProvider environmentProvider;
        readonly AnalyticsManager analytics;
        readonly IMatchmakingClient matchmakingClient;

        public GameAnalytics(AnalyticsManager analytics, EnvironmentProvider environmentProvider, IMatchmakingClient matchmakingClient)
        {
            this.analytics = analytics;
            this.environmentProvider = environmentProvider;
            this.matchmakingClient = matchmakingClient;
            disposables = new CompositeDisposable();

            // Track game enter/exit
            environmentProvider.CurrentContent
                .SkipLatestValueOnSubscribe()
                .Where(env => env != null)
                .Subscribe(_ => LogEvent_GameExited(previousGameId, previousRoomType))
                .AddTo(disposables);

            // This subscription comes after the exit subscription above, which skips the value
            // current at subscription and closes the previous game using the ID and room type
            // saved at enter. Because notifications follow subscription order, a content change
            // exits the old game before entering the new one. This subscription also fires for the
            // current value, so content already set at construction logs an enter.
            environmentProvider.CurrentContent
                .Where(env => env != null)
                .Subscribe(_ => LogEvent_GameEntered())
                .AddTo(disposables);
            
            SessionAnalytics.onFocusSessionStart += HandleOnFocusSessionStart;
            SessionAnalytics.onFocusSessionStop += HandleOnFocusSessionStop;
        }

        void HandleOnFocusSessionStart()
        {
            // Focus changes matter only while content is set; the context string records that this
            // enter comes from regaining focus.
            if (InAGame())
            {
                GameEnteredContext = "ApplicationGainedFocus";
                LogEvent_GameEntered();
            }
        }

        void HandleOnFocusSessionStop(bool modeSwitchPause)
        {
            if (InAGame())
            {
                GameExitedContext = "ApplicationLostFocus";
                // The saved ID and room type are passed, not the current ones, because they
                // describe the game that was entered.
                LogEvent_GameExited(previousGameId, previousRoomType, modeSwitchPause);
            }
        }

        private void LogEvent_GameEntered()
        {
            if (this.gameEnteredFlag)
            {
                Debug.LogWarning("[Analytics] GameExited has not been called yet. Ignoring this enter event.");
                return;
            }

            if (!AnalyticsManager.ContextIsValid(GameEnteredContext))
            {
                return;
            }

            gameEnteredFlag = true;
            timeGameEntered = Time.realtimeSinceStartup;
            // These are saved here because, by the time the exit runs, the provider may already
            // hold the next game's content.
            previousGameId = environmentProvider.CurrentContent.Value.id;
            previousRoomType = matchmakingClient.RoomState.Value.RoomType.ToString();

            var analyticEvent = new AnalyticsEvent("GameEntered");
            analyticEvent.AddData("Context", GameEnteredContext);
            this.analytics.LogEvent(analyticEvent);

            // This runs after the event is logged, so the context it was given labels only this
            // one event.
            AnalyticsManager.SanitizeContext(ref GameEnteredContext);
        }

        private void LogEvent_GameExited(string gameId, string roomType, bool modeSwitchPause = false)
        {
            if (!gameEnteredFlag)
            {
                Debug.LogWarning("[Analytics] GameEntered has not been called yet. Ignoring this exit event.");
                return;
            }

            if (!AnalyticsManager.ContextIsValid(GameExitedContext))
            {
                return;
            }

            gameEnteredFlag = false;

            var analyticEvent = new AnalyticsEvent("GameExited");
            analyticEvent.AddData("Context", GameExitedContext);
            // For example, an enter at 100.0 s and an exit at 160.5 s give TimeSpent 60.5.
            analyticEvent.AddData("TimeSpent", Time.realtimeSinceStartup - timeGameEntered);
            analyticEvent.AddData("GameID", gameId);
            analyticEvent.AddData("RoomType", roomType);

            if (modeSwitchPause)
            {
                analyticEvent.AddData("Platform", SessionAnalytics.modeSwitchPreviousPlatformName);
            }

            this.analytics.LogEvent(analyticEvent);

            AnalyticsManager.SanitizeContext(ref GameExitedContext);
        }

        bool InAGame()
        {
            return environmentProvider.CurrentContent.Value != null;
        }

        public void Dispose()
        {
            disposables.Dispose();
            
            SessionAnalytics.onFocusSessionStart -= HandleOnFocusSessionStart;
            SessionAnalytics.onFocusSessionStop -= HandleOnFocusSessionStop;
        }
    }
}

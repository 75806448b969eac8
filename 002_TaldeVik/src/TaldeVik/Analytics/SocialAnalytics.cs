/*
 * Turns a stream of matchmaking room states into "RoomJoined" and "RoomLeft" analytics events. The
 * constructor subscribes to every non-null room state. Each state is compared with the previous
 * one to decide whether the user left a room, switched straight to another room (a leave followed
 * by a join), or joined from outside any room. A join stamps the real time so the next leave can
 * report how long was spent. Dispose ends the subscription.
 */
using TaldeVik.Social.Matchmaking;
using UniRx;
using UnityEngine;

namespace TaldeVik.Analytics
{
    public class SocialAnalytics : System.IDisposable
    {
        private readonly IAnalyticsManager analytics;

        private CompositeDisposable disposables;

        private bool roomJoinedFlag;

        /// <summary>
        /// Set by each join and subtracted by the next leave. It stays 0 until the first join.
        /// </summary>
        private float roomJoinedTime;

        /// <summary>
        /// Holds the last non-null state seen, and is null until the first emission. Every branch
        /// below compares against it.
        /// </summary>
        private State previousState;

        public SocialAnalytics(IAnalyticsManager analytics, IMatchmakingClient matchmakingClient)
        {
            this.analytics = analytics;
            disposables = new CompositeDisposable();

            matchmakingClient.RoomState
                             .Where(state => state != null)
                             .Subscribe(RoomTypeChanged)
                             .AddTo(disposables);
        }

        public void Dispose()
        {
            disposables.Dispose();
        }

        private void RoomTypeChanged(State state)
        {
            // Any move to RoomType.None with a known previous state is reported as leaving the
            // previous room.
            if (state.RoomType == RoomType.None && previousState != null)
            {
                LogEvent_RoomLeft(previousState);
            }
            else if (state.RoomType != RoomType.None && previousState != null && previousState.RoomType != RoomType.None)
            {
                // For a direct room-to-room switch, the leave must be logged before the join,
                // because the join resets roomJoinedTime and the leave's TimeSpent would otherwise
                // be near zero.
                LogEvent_RoomLeft(previousState);
                LogEvent_RoomJoined(state);
            }
            else if (state.RoomType != RoomType.None)
            {
                // The first state seen, or a step out of RoomType.None, counts as a plain join.
                if (previousState == null || previousState.RoomType == RoomType.None)
                {
                    LogEvent_RoomJoined(state);
                }
            }

            // Stored after logging so the next call compares against this state.
            previousState = state;
        }

        private void LogEvent_RoomJoined(State state)
        {
            // realtimeSinceStartup ignores Time.timeScale, so time spent in a paused game still
            // counts.
            roomJoinedTime = Time.realtimeSinceStartup;

            AnalyticsEvent analyticsEvent = new AnalyticsEvent("RoomJoined");
            analyticsEvent.AddData("RoomType", state.RoomType.ToString());
            analytics.LogEvent(analyticsEvent);
        }

        private void LogEvent_RoomLeft(State state)
        {
            AnalyticsEvent analyticsEvent = new AnalyticsEvent("RoomLeft");
            // Example: joined at 12.5 s and left at 42.5 s gives TimeSpent 30.0, widened to
            // double.
            analyticsEvent.AddData("TimeSpent", Time.realtimeSinceStartup - roomJoinedTime);
            analyticsEvent.AddData("RoomType", state.RoomType.ToString());

            analytics.LogEvent(analyticsEvent);
        }
    }
}

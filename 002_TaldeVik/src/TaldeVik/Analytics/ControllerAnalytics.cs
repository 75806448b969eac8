/*
 * Logs a ControllerConnected analytics event whenever ControllerState reports a connection, and
 * notes the time. On a disconnection it logs ControllerDisconnected with the seconds since that
 * time. Both subscriptions are held in a CompositeDisposable that Dispose releases.
 */
using System;
using TaldeVik.States;
using UniRx;
using UnityEngine;

namespace TaldeVik.Analytics
{
    public class ControllerAnalytics : IDisposable
    {
        private CompositeDisposable disposables;
        private float timeControllerConnected;

        private readonly IAnalyticsManager analytics;

        public ControllerAnalytics(IAnalyticsManager analytics, ControllerState controllerState)
        {
            this.analytics = analytics;
            disposables = new CompositeDisposable();

            controllerState.IsControllerConnected
                .Where(connected => connected == true)
                .Subscribe(_ => LogEvent_ControllerConnected())
                .AddTo(disposables);

            // Skipping the value present at subscription keeps the initial false from logging a
            // disconnect that had no connect before it.
            controllerState.IsControllerConnected
                .SkipLatestValueOnSubscribe()
                .Where(connected => connected == false)
                .Subscribe(_ => LogEvent_ControllerDisconnected())
                .AddTo(disposables);
        }

        private void LogEvent_ControllerConnected()
        {
            timeControllerConnected = Time.realtimeSinceStartup;

            var newEvent = new AnalyticsEvent("ControllerConnected");
            analytics.LogEvent(newEvent);
        }

        private void LogEvent_ControllerDisconnected()
        {
            var newEvent = new AnalyticsEvent("ControllerDisconnected");
            // A controller connected at 12.5 s and disconnected at 42.5 s gives a TimeSpent of 30.
            newEvent.AddData("TimeSpent", Time.realtimeSinceStartup - timeControllerConnected);
            analytics.LogEvent(newEvent);
        }

        public void Dispose()
        {
            disposables.Dispose();
        }
    }
}

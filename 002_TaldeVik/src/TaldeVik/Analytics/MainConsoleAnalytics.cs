/*
 * Turns table menu state changes into analytics events: MainConsoleActivated when the table
 * becomes active, MainConsoleDeactivated carrying the seconds since that activation when it
 * becomes inactive, and MainConsoleTabSelected on each change of active tab after the first. A
 * flag pairs activations with deactivations, so unmatched ones are logged as warnings and dropped.
 * All subscriptions are held in one CompositeDisposable that Dispose releases.
 */
using System;
using UniRx;
using UnityEngine;
using Zenject;

namespace TaldeVik.Analytics
{
    /// <summary>
    /// Sends analytics for main console tab activity and time spent.
    /// </summary>
    public class MainConsoleAnalytics : IDisposable
    {

        private CompositeDisposable disposables;
        private float mainConsoleActivationTime;
        private bool mainConsoleActivatedFlag;
        private readonly IAnalyticsManager analytics;

        
        
        public MainConsoleAnalytics(IAnalyticsManager analytics, States.TableMenuUIState tableMenuUiState)
        {
            this.analytics = analytics;
            disposables = new CompositeDisposable();
            
            // Subscribing replays the current value, so a table already active at construction
            // logs an activation at once.
            tableMenuUiState.IsTableActive
                            .Where(isTableActive => isTableActive)
                            .Subscribe(_ => { LogEvent_MainConsoleActivated(); })
                            .AddTo(disposables);
            
            
            // Skipping the replayed initial false keeps startup from logging an unmatched
            // deactivation warning.
            tableMenuUiState.IsTableActive
                            .SkipLatestValueOnSubscribe()
                            .Where(isTableActive => !isTableActive)
                            .Subscribe(_ => { LogEvent_MainConsoleDeactivated(); })
                            .AddTo(disposables);

            
            // Null tab names are dropped before the skip, so the first non-null tab is the one
            // ignored; DistinctUntilChanged then drops reselecting the same tab.
            tableMenuUiState.ActiveTab
                            .Where(tabName => tabName != null)
                            .Skip(1)//no need to track first tab, it's auto-selected
                            .DistinctUntilChanged()
                            .Subscribe(tabName => { LogEvent_TabSelected(tabName); })
                            .AddTo(disposables);
        }

        private void LogEvent_TabSelected(string tabName)
        {
            var analyticsEvent = new AnalyticsEvent("MainConsoleTabSelected");
            analyticsEvent.AddData("TabName", tabName);
            analytics.LogEvent(analyticsEvent);
        }

        private void LogEvent_MainConsoleActivated()
        {
            // A second activation without a deactivation keeps the first start time.
            if (mainConsoleActivatedFlag)
            {
                Debug.LogWarning("[Analytics] MainConsoleDeactivated has not been called yet. Ignoring this activation event.");
                return;
            }
            
            mainConsoleActivationTime = Time.realtimeSinceStartup;
            var analyticsEvent = new AnalyticsEvent("MainConsoleActivated");
            analytics.LogEvent(analyticsEvent);
            mainConsoleActivatedFlag = true;
        }
       
        private void LogEvent_MainConsoleDeactivated()
        {
            if (!mainConsoleActivatedFlag)
            {
                Debug.LogWarning("[Analytics] MainConsoleActivated has not been called yet. Ignoring this deactivation event.");
                return;
            }
            
            var analyticsEvent = new AnalyticsEvent("MainConsoleDeactivated");
            // Example: activated at 12.5 s and deactivated at 20.0 s gives TimeSpent 7.5;
            // realtimeSinceStartup keeps counting while the time scale is zero.
            var timeSpent = Time.realtimeSinceStartup - mainConsoleActivationTime;
            analyticsEvent.AddData("TimeSpent", timeSpent);
            analytics.LogEvent(analyticsEvent);
            mainConsoleActivatedFlag = false;
        }

        public void Dispose()
        {
            disposables.Dispose();
        }
    }
}

/*
 * Keeps every logged event, in arrival order, in the read-only EventHistory list and writes each
 * event's name to the Unity console; nothing is sent anywhere else.
 */
using System.Collections.Generic;
using TaldeVik.Analytics;
using UnityEngine;

public class MockAnalyticsManager : IAnalyticsManager
{
    private List<AnalyticsEvent> eventHistory = new List<AnalyticsEvent>();
    public IReadOnlyList<AnalyticsEvent> EventHistory => eventHistory;
    
    public void LogEvent(AnalyticsEvent analyticsEvent)
    {
        eventHistory.Add(analyticsEvent);
        Debug.Log($"[MockAnalyticsManager] Received analytics event: {analyticsEvent.Name}");
    }
}

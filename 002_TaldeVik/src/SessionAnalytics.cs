/*
 * Measures focus sessions, each running from a focus gain (construction or unpause) to a focus
 * loss (pause or application quit). Each start raises a static session index, logs
 * FocusSessionStart and raises onFocusSessionStart. Each stop logs FocusSessionStop with the
 * elapsed real time and raises onFocusSessionStop, which GameAnalytics, POVAnalytics and
 * ZENTATIAAnalytics use to close and reopen their own spans. A magic-window signal marks the next
 * stop as a mode switch, so that stop and its listeners carry the previous platform name. All
 * subscriptions sit in one CompositeDisposable, which Dispose releases.
 */
using System;
using TaldeVik.Analytics;
using TaldeVik.Services.VrInput;
using UniRx;
using UnityEngine;

public class SessionAnalytics : IDisposable
{
    /// <summary>
    /// The index starts at -1 so that the first start, made in the constructor, gives session index
    /// 0; because the field is static, later instances continue the same count.
    /// </summary>
    private static int _focusSessionIndex = -1;
    private static Guid _lifetimeSessionGuid;

    public static Guid LifetimeSessionGuid => _lifetimeSessionGuid;
    public static int FocusSessionIndex => _focusSessionIndex;
    
    public static event Action onFocusSessionStart;
    public static event Action<bool> onFocusSessionStop;

    public static bool modeSwitchPause = false;
    public static string modeSwitchPreviousPlatformName;

    private IAnalyticsManager analytics;
    private float focusSessionStartTime;
    private bool focusSessionFlag = true; // Ensure Stop/Start are always called alternately.

    private CompositeDisposable disposables = new CompositeDisposable();

    public SessionAnalytics(MagicWindowSignal magicWindowSignal, IAnalyticsManager analytics)
    {
        this.analytics = analytics;
        // A new GUID is made per instance, and because the field is static, a second instance
        // replaces the first one's value.
        _lifetimeSessionGuid = Guid.NewGuid();
        
        LogEvent_FocusSessionStart();
        Observable.EveryApplicationPause().Subscribe(OnApplicationPause).AddTo(disposables);
        
        Observable.OnceApplicationQuit().Subscribe(_ =>
        {
            LogEvent_FocusSessionStop();
        }).AddTo(disposables);

        // The signal logs nothing by itself. It only sets the flag and remembers the current
        // platform; the next stop that has listeners reads the flag and then clears it.
        magicWindowSignal.AsObservable.Subscribe((_) =>
       {
           modeSwitchPause = true;
           modeSwitchPreviousPlatformName = PlatformManager.GetCurrentPlatformName();
       }).AddTo(disposables);
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            LogEvent_FocusSessionStart();
        }
        else
        {
            LogEvent_FocusSessionStop();
        }
    }

    private void LogEvent_FocusSessionStart()
    {
        if (!focusSessionFlag)
        {
            Debug.LogWarning("[Analytics] FocusSessionStopped has not been called yet. Ignoring this start event.");
            return;
        }

        _focusSessionIndex++;

        focusSessionStartTime = Time.realtimeSinceStartup;

        var analyticEvent = new AnalyticsEvent("FocusSessionStart");
        analytics.LogEvent(analyticEvent);

        focusSessionFlag = false;
        
        onFocusSessionStart?.Invoke();
    }

    private void LogEvent_FocusSessionStop()
    {
        if (focusSessionFlag)
        {
            Debug.LogWarning("[Analytics] FocusSessionStart has not been called yet. Ignoring this stop event.");
            return;
        }

        // The stop uses real time since startup, so time keeps counting while Time.timeScale is
        // zero; for example, a start at 12.5 s and a stop at 42.5 s give TimeSpent 30.
        var timeSpent = Time.realtimeSinceStartup - focusSessionStartTime;

        var analyticEvent = new AnalyticsEvent("FocusSessionStop");
        analyticEvent.AddData("TimeSpent", timeSpent);
        if (modeSwitchPause)
        {
            analyticEvent.AddData("Platform", modeSwitchPreviousPlatformName);
        }
        analytics.LogEvent(analyticEvent);

        focusSessionFlag = true;
                
        if (onFocusSessionStop != null)
        {
            onFocusSessionStop.Invoke(modeSwitchPause);
            if (modeSwitchPause)// Switching Mode always results in a game or pov ending.
            {
                modeSwitchPause = false; // Reset Mode Switch pause since it is not an analytic event.
            }
        }
    }

    public void Dispose()
    {
        disposables.Dispose();
    }
}

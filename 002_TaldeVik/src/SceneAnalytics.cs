/*
 * Reports scene changes. Each Unity sceneLoaded notification becomes a SceneEntered event and each
 * sceneUnloaded notification becomes a SceneExited event, both carrying the scene name as SceneID.
 * The constructor also logs SceneEntered for the scene that is already active.
 */
using TaldeVik.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class SceneAnalytics
{
    readonly IAnalyticsManager analytics;

    public SceneAnalytics(IAnalyticsManager analytics)
    {
        this.analytics = analytics;

        // This is logged before the handlers are attached because the starting scene loaded
        // earlier, so it gets an enter event without waiting for a load.
        LogEvent_SceneEntered(SceneManager.GetActiveScene().name);
        SceneManager.sceneLoaded += HandleSceneLoaded;
        SceneManager.sceneUnloaded += HandleSceneUnloaded;
    }

    ~SceneAnalytics()
    {
        SceneManager.sceneLoaded -= HandleSceneLoaded;
        SceneManager.sceneUnloaded -= HandleSceneUnloaded;
    }

    void HandleSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        LogEvent_SceneEntered(scene.name);
    }

    void HandleSceneUnloaded(Scene scene)
    {
        LogEvent_SceneExited(scene.name);
    }

    void LogEvent_SceneEntered(string sceneName)
    {
        var analyticEvent = new AnalyticsEvent("SceneEntered");
        analyticEvent.AddData("SceneID", sceneName);
        analytics.LogEvent(analyticEvent);
    }

    void LogEvent_SceneExited(string sceneName)
    {
        var analyticEvent = new AnalyticsEvent("SceneExited");
        analyticEvent.AddData("SceneID", sceneName);
        analytics.LogEvent(analyticEvent);
    }
}

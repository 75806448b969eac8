/*
 * Runs start-up setup once in Awake, on injected state. It initializes the audio session category,
 * passes the configured API key to BranchAndroidWrapper, and initializes VoiceManager. It then
 * creates a Bugsnag GameObject, plus a mixpanel GameObject when an app id is configured.
 */
using TaldeVik.Configuration;
using UnityEngine;
using Zenject;


public class ProjectInitializer : MonoBehaviour
{
    [Inject] private TaldeVik.ApplicationState applicationState;
    [Inject] private Redux.Store store;

    void Awake()
    {
	    Debug.Log("<color=green>Initializing app</color>");
	    AudioSessionCategory.Initialize();
	    BranchAndroidWrapper.setBranchKey(ConfigurationManager.BuildConfiguration.BranchApiKey);

	    VoiceManager.Init();

	    // An empty or null app id only logs a warning, and no mixpanel object is created, so
	    // analytics are skipped for the session.
	    if (string.IsNullOrEmpty(ConfigurationManager.BuildConfiguration.MixpanelAppId))
	    {
		    Debug.LogWarning(
			    "The Mixpanel API Key is not set for this Configuration. The analytics won't be recorded. Please fix by going on https://mixpanel.com/ or ask @Jordan");
	    }
	    else
	    {
		    var mixPanelAgentGO = new GameObject("mixPanelAgent");
		    // DontDestroyOnLoad keeps the agent object alive across scene loads, so the component
		    // is not lost when the first scene unloads.
		    DontDestroyOnLoad(mixPanelAgentGO);
		    var mixpanel = mixPanelAgentGO.AddComponent<mixpanel.Mixpanel>();
		    mixpanel.token = ConfigurationManager.BuildConfiguration.MixpanelAppId;
		    mixpanel.debugToken = "YOUR_MIXPANEL_DEBUG_TOKEN";
		    mixpanel.trackInEditor = true;
	    }

	    var bugsnagGO = new GameObject("Bugsnag");
	    // The Bugsnag object also survives scene changes and is created whatever the analytics
	    // configuration.
	    DontDestroyOnLoad(bugsnagGO);
	    Bugsnag.createBugsnagInstance(bugsnagGO, "YOUR_BUGSNAG_API_KEY");
    }
}

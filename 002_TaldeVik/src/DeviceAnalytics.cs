using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Amazon;
using Amazon.MobileAnalytics;
using Amazon.MobileAnalytics.MobileAnalyticsManager;
using Amazon.CognitoIdentity;
using Amazon.Runtime;

/*
 * Sample values to define in the inspector:
 *   Identity Pool ID: e.g. "us-east-1:nnnnnnn-aaa-nnn-aaa-aaaaaaaaaaaa"
 *   Development App ID: e.g. "nnnnnnnnnnnnnnnnnnnnnnnnnnnnnnnn"
 *   Production App ID: e.g. "nnnnnnnnnnnnnnnnnnnnnnnnnnnnnnnn"
 *   Cognito Identity region: e.g. US_EAST_1
 *   Mobile Analytics Region: e.g. US_EAST_1
 */
public class DeviceAnalytics : MonoBehaviour {
    /// <summary>
    /// Seconds between refreshes; nothing in this class reads this value.
    /// </summary>
    [SerializeField] private int RefreshTimeSec = 30;
    [SerializeField] private string identityPoolId = "YOUR_IDENTITY_POOL_ID";
    [SerializeField] private string prodAppId = "YOUR_PROD_APP_ID";
    [SerializeField] private string devAppId = "YOUR_DEV_APP_ID";
	
    [SerializeField] private string cognitoIdentityRegion = RegionEndpoint.USEast1.SystemName;
    [SerializeField] private string analyticsRegion = RegionEndpoint.USEast1.SystemName;

	[SerializeField] private GameObject loadSpinner;
	[SerializeField] private bool printEventLogs;
	
    CognitoAWSCredentials credentials;
    MobileAnalyticsManager analyticsManager;
	
    protected const string VideoSecondsAttribute = "VideoSeconds";
    private const string PlatformAttribute = "Platform";

    protected const string GameIdAttribute = "GameID";
    protected const string PovIdAttribute = "PovID";
	
    protected const string TimeSpentAttribute = "TimeSpent";
	protected const string SceneIdAttribute = "SceneID";
	
	protected const string MethodOfExitAttribute = "MethodOfExit";
	protected const string MethodOfEntryAttribute = "MethodOfEntry";
	
	private const string VodIDAttribute		=	"VodID";
	
	// Setup singleton instance
    private static DeviceAnalytics instance = null;

	#region Event Logging Wrappers
	
	// Video events
	
	public void LogEvent_VideoRewind( string gameID, string povID, double videoTimestamp )
	{
		var attributes 	= new Dictionary<string, string> { { GameIdAttribute, gameID }, { PovIdAttribute, povID } };
		var metrics 	= new Dictionary<string, double> { { VideoSecondsAttribute, videoTimestamp } };
		LogEvent( "VideoRewind", attributes, metrics );
	}
	
	public void LogEvent_VideoFastforward( string gameID, string povID, double videoTimestamp )
	{
		var attributes 	= new Dictionary<string, string> { { GameIdAttribute, gameID }, { PovIdAttribute, povID } };
		var metrics 	= new Dictionary<string, double> { { VideoSecondsAttribute, videoTimestamp } };
		LogEvent( "VideoFastforward", attributes, metrics );
	}
	
	public void LogEvent_VideoBackToLive( string gameID, string povID, double videoTimestamp )
	{
		var attributes 	= new Dictionary<string, string> { { GameIdAttribute, gameID }, { PovIdAttribute, povID } };
		var metrics 	= new Dictionary<string, double> { { VideoSecondsAttribute, videoTimestamp } };
		LogEvent( "VideoBackToLive", attributes, metrics );
	}

	public void LogEvent_PlatformChanged()
	{
		LogEvent( "PlatformChanged", PlatformAttribute, PlatformManager.GetCurrentPlatformName() );
	}
	
	// User auth events
	
	public void LogEvent_UserAuthSuccess()
	{
		LogEvent( "UserAuthSuccess" );
	}
	
	public void LogEvent_UserAuthFail()
	{
		LogEvent( "UserAuthFail" );
	}
	
	public void LogEvent_UserAuthLaunched()
	{
		LogEvent( "UserAuthLaunched" );
	}
	
	// App navigation events
	
	public void LogEvent_SceneEntered( string sceneName )
	{
		var attributes = new Dictionary<string, string>
		{
			{ SceneIdAttribute, sceneName }
		};
		
		LogEvent( "SceneEntered", attributes );
	}
	
	public void LogEvent_SceneExited( string sceneName )
	{
		var attributes = new Dictionary<string, string>
		{
			{ SceneIdAttribute, sceneName }
		};
		
		LogEvent( "SceneExited", attributes );
	}
	
	public void LogEvent_PovEntered( string gameID, string povID, string methodOfEntry )
	{
		var attributes = new Dictionary<string, string>
		{
			{ GameIdAttribute, gameID },
			{ PovIdAttribute, povID },
			{ MethodOfEntryAttribute, methodOfEntry }
		};
		
		LogEvent( "PovEntered", attributes );
	}
	
	public void LogEvent_PovExited( string gameID, string povID, double timeSpent )
	{
		var attributes = new Dictionary<string, string>
		{
			{ GameIdAttribute, gameID },
			{ PovIdAttribute, povID }
		};
		
		var metrics = new Dictionary<string, double>
		{
			{ TimeSpentAttribute, timeSpent }
		};
		
		LogEvent( "PovExited", attributes, metrics );
	}
	
	public void LogEvent_GameEntered( string gameID )
	{
		var attributes = new Dictionary<string, string>
		{
			{ GameIdAttribute, gameID }
		};
		
		LogEvent( "GameEntered", attributes );
	}
	
	public void LogEvent_GameExited( string gameID, double timeSpent, string methodOfExit )
	{
		var attributes = new Dictionary<string, string>
		{
			{ GameIdAttribute, gameID },
			{ MethodOfExitAttribute, methodOfExit }
		};
		
		var metrics = new Dictionary<string, double>
		{
			{ TimeSpentAttribute, timeSpent }
		};
		
		LogEvent( "GameExited", attributes, metrics );
	}
	
	public void LogEvent_MainMenuCardSelected( string gameID, float timeSpent )
	{
		var attributes = new Dictionary<string, string>
		{
			{ GameIdAttribute, gameID }
		};
		
		var metrics = new Dictionary<string, double>
		{
			{ TimeSpentAttribute, timeSpent }
		};
		
		LogEvent( "MainMenuCardSelected", attributes, metrics );
	}
	
	// Main console events
	public void LogEvent_MainConsoleActivated( string gameID, string povID )
	{
		var attributes = new Dictionary<string, string>
		{
			{ GameIdAttribute, gameID },
			{ PovIdAttribute, povID },
		};	
		LogEvent( "MainConsoleActivated", attributes );
	}
	
	public void LogEvent_MainConsoleDeactivated( string gameID, string povID, float timeSpent )
	{
		var attributes = new Dictionary<string, string>
		{
			{ GameIdAttribute, gameID },
			{ PovIdAttribute, povID }
		};
		var metrics = new Dictionary<string, double>
		{
			{ TimeSpentAttribute, timeSpent }
		};
		LogEvent( "MainConsoleDeactivated", attributes, metrics );
	}
	#region VOD events
	
	public void LogEvent_VODPlayed( string vodId )
	{
		var attributes = new Dictionary<string, string>
		{
			{ VodIDAttribute, vodId }
		};
		
		LogEvent( "VODPlayed", attributes );
	}
	
	public void LogEvent_VODStopped( string vodId, double videoSeconds )
	{
		var attributes = new Dictionary<string, string>
		{
			{ VodIDAttribute, vodId }
		};
		
		var metrics = new Dictionary<string, double>
		{
			{ VideoSecondsAttribute, videoSeconds }
		};
		
		LogEvent( "VODStopped", attributes, metrics );
	}
	#endregion VOD events
	
	#endregion Event Logging Wrappers
	
	public static DeviceAnalytics Instance
    {
        get { return instance; }
    }
    string AppId
    {
        get {
			// Always the production id, even in development builds; devAppId is never read here.
			return prodAppId;
			}
    }
    RegionEndpoint CognitoIdentityRegion
    {
        // The region fields hold system names such as "us-east-1", not enum names like US_EAST_1,
        // and are resolved on every read.
        get { return RegionEndpoint.GetBySystemName(cognitoIdentityRegion); }
    }
    RegionEndpoint AnalyticsRegion
    {
        get { return RegionEndpoint.GetBySystemName(analyticsRegion); }
    }
	
	#region Start API
	
    // Start initializes the analytics manager and injects the event handler
    void Start()
    {
        if (instance == null)
        {
            // The first instance becomes the singleton; any later copy, for example from reloading
            // a scene that contains it, is destroyed below.
            instance = this;
            // Attaching the AWS SDK's Unity initializer before creating credentials lets the SDK
            // run its main-thread work on this object.
            UnityInitializer.AttachToGameObject(this.gameObject);

            // Create credentials object
            credentials = new CognitoAWSCredentials(identityPoolId, CognitoIdentityRegion);

            // Instantiate the analytics manager
            analyticsManager =
                MobileAnalyticsManager.GetOrCreateInstance(AppId, credentials, AnalyticsRegion);

            // Wire up debug event handler
            analyticsManager.MobileAnalyticsErrorEvent += HandleMobileAnalyticsError;

            // Clear parent and singleton out
            this.transform.SetParent(null);
            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            // Duplicates are removed at once so they never register a second error handler or
            // session.
            DestroyImmediate(this.gameObject);
        }
    }

    // Handle error messages and exceptions from failed requests
    void HandleMobileAnalyticsError(object sender, MobileAnalyticsErrorEventArgs e)
    {
        Debug.Log(e.ErrorMessage);
        Debug.Log(e.Exception);
    }

    /// <summary>
    /// Measures how long the spinner stays visible and logs each stretch as milliseconds; for
    /// example, shown at 10.2 s and hidden at 11.7 s gives 1500. Nothing in this class starts it.
    /// </summary>
    IEnumerator LogBufferingTime()
    {
        var wasActive = false;
        var timeStartBuffering   = 0f;
        var totalTimeBuffering   = 0f;

        while (true)
        {
            // The flag catches only the hide/show edges, so one buffering stretch produces exactly
            // one event.
            if(loadSpinner.activeInHierarchy && !wasActive)
            {
                timeStartBuffering  = Time.realtimeSinceStartup;
                wasActive = true;
            }
            else if(!loadSpinner.activeInHierarchy && wasActive)
            {
                // realtimeSinceStartup ignores timeScale, so a paused game still counts as
                // buffering time.
                totalTimeBuffering  = (Time.realtimeSinceStartup - timeStartBuffering) * 1000;
                LogMetric("Buffering", "Timing", totalTimeBuffering);
                wasActive = false;
            }

            yield return null;
        }
    }

    /// <summary>
    /// Focus loss is treated as a session pause. Before Start has run, or in a destroyed duplicate,
    /// the manager is null and focus changes are ignored.
    /// </summary>
    void OnApplicationFocus(bool focus)
    {
        if(analyticsManager != null)
        {
            if (focus)
            {
                analyticsManager.ResumeSession();
            }
            else
            {
                analyticsManager.PauseSession();
            }
        }
    }
	
	#endregion Start API
	
	#region Logging utilities
	
    // Logs an event with customizable attribute/metric maps
    protected void LogEvent(string eventName, Dictionary<string,string> attributes = null, Dictionary<string,double> metrics = null)
    {
		// An event with no attributes or metrics is dropped without a message. The auth events
		// pass neither, so this method never records them.
		var hasMetricsOrAttributesToLog = false;
        CustomEvent customEvent = new CustomEvent(eventName);
        if(attributes != null)
        {
            foreach(var key in attributes.Keys)
            {
                // Dictionary order decides the order the attributes are added. The Platform
                // attribute is added later in RecordEvent under the same key.
                customEvent.AddAttribute(key, attributes[key]);
				hasMetricsOrAttributesToLog = true;
            }
        }
        if(metrics != null)
        {
            foreach(var key in metrics.Keys)
            {
                customEvent.AddMetric(key, metrics[key]);
				hasMetricsOrAttributesToLog = true;
            }
        }
		if ( hasMetricsOrAttributesToLog )
		{
			// Every path goes through RecordEvent so each event gets the per-event Platform
			// attribute.
			RecordEvent( customEvent, eventName );
		}
    }

    // Logs an event with a single attribute/value pair
    protected void LogEvent(string eventName, string attributeName, string value)
    {
        var customEvent = new CustomEvent(eventName);
        customEvent.AddAttribute(attributeName, value);
		RecordEvent( customEvent, eventName );
    }

    // Logs an event with a single metric/value pair
    protected void LogMetric(string eventName, string metricName, double value)
    {
        var customEvent = new CustomEvent(eventName);
        customEvent.AddMetric(metricName, value);
		RecordEvent( customEvent, eventName );
    }
	
	private void RecordEvent( CustomEvent customEvent, string eventName )
	{
		AddPerEventAttributesAndMetrics( customEvent );
        // This requires Start to have created the manager first; calling it earlier throws on
        // null.
        analyticsManager.RecordEvent(customEvent);
		PrintEventLog( eventName );
	}
	
	private void AddPerEventAttributesAndMetrics( CustomEvent customEvent )
	{
		// Reads the platform afresh for every event; the call is static, so no PlatformManager
		// instance is needed.
		customEvent.AddAttribute( PlatformAttribute, PlatformManager.GetCurrentPlatformName() );
	}
	
	private void PrintEventLog( string eventName )
	{
	}
	
	#endregion Logging utilities
}

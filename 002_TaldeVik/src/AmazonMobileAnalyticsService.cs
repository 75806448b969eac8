/*
 * Forwards analytics events to the AWS Mobile Analytics backend and authenticates through a
 * Cognito identity pool whose ids come from the build configuration. The constructor does all the
 * setup: it creates a persistent host object for the SDK, selects the UnityWebRequest HTTP client,
 * builds the credentials and the manager, hooks error logging and ties the analytics session to
 * application pause and resume. SendEvent turns each event into a custom event of string
 * attributes and numeric metrics, and reports invalid entries instead of sending them.
 */
using System;
using Amazon;
using Amazon.CognitoIdentity;
using Amazon.MobileAnalytics.MobileAnalyticsManager;
using Amazon.Runtime;
using TaldeVik.Analytics;
using TaldeVik.Configuration;
using UniRx;
using UnityEngine;

/// <summary>
/// Service for communicating with Amazon's MobileAnalytics service
/// </summary>
public class AmazonMobileAnalyticsService : IAnalyticsService
{
	private bool initialized;
	private CognitoAWSCredentials credentials;
	private MobileAnalyticsManager mobileAnalyticsManager;

	private string identityPoolId;
	private string prodAppId;
	private string devAppId;

	private string cognitoIdentityRegion = RegionEndpoint.USEast1.SystemName;
	private string analyticsRegion = RegionEndpoint.USEast1.SystemName;

	private CompositeDisposable disposables = new CompositeDisposable();

	public AmazonMobileAnalyticsService(AnalyticsManager analyticsManager)
	{
		// The SDK is attached to this object, and it is kept alive across scene loads so the SDK
		// outlives the scene that created the service.
		var go = new GameObject("AmazonMobileAnalyticsHost");
		GameObject.DontDestroyOnLoad(go);

		Amazon.UnityInitializer.AttachToGameObject(go);

		Amazon.AWSConfigs.HttpClient = Amazon.AWSConfigs.HttpClientOption.UnityWebRequest;

		identityPoolId = ConfigurationManager.BuildConfiguration.AmazonAnalyticsIdentityPoolId;
		prodAppId = ConfigurationManager.BuildConfiguration.AmazonAnalyticsProdAppId;
		devAppId = ConfigurationManager.BuildConfiguration.AmazonAnalyticsDevAppId;

		credentials = new CognitoAWSCredentials(identityPoolId, CognitoIdentityRegion);
		mobileAnalyticsManager = MobileAnalyticsManager.GetOrCreateInstance(AppId, credentials, AnalyticsRegion);

		mobileAnalyticsManager.MobileAnalyticsErrorEvent += HandleMobileAnalyticsError;
		// The pause subscription is held in disposables, so Dispose stops session pause and resume
		// handling; Dispose also removes the error handler.
		Observable.EveryApplicationPause().Subscribe(OnApplicationPause).AddTo(disposables);

		// Set only after every step above succeeds, so an exception in setup leaves the object
		// unbuilt.
		initialized = true;
	}

	public bool IsInitialized { get { return initialized; } }

	private RegionEndpoint CognitoIdentityRegion { get { return RegionEndpoint.GetBySystemName(cognitoIdentityRegion); } }
	private RegionEndpoint AnalyticsRegion { get { return RegionEndpoint.GetBySystemName(analyticsRegion); } }
	private string AppId
	{
		get
		{
			return prodAppId;
		}
	}

	~AmazonMobileAnalyticsService()
	{
		if (mobileAnalyticsManager != null)
			mobileAnalyticsManager.MobileAnalyticsErrorEvent -= HandleMobileAnalyticsError;
	}

	public void Dispose()
	{
		disposables.Dispose();
		if (mobileAnalyticsManager != null)
			mobileAnalyticsManager.MobileAnalyticsErrorEvent -= HandleMobileAnalyticsError;
	}

	public void SendEvent(AnalyticsEvent analyticsEvent)
	{
		var customEvent = new CustomEvent(analyticsEvent.Name);

		if (analyticsEvent.StringData != null)
		{
			foreach (var attributeName in analyticsEvent.StringData.Keys)
			{
				// An attribute is added only when both its name and value are non-empty; for
				// example, Platform with an empty value is reported and dropped.
				if (!string.IsNullOrEmpty(attributeName) && !string.IsNullOrEmpty(analyticsEvent.StringData[attributeName]))
					customEvent.AddAttribute(attributeName, analyticsEvent.StringData[attributeName]);
				else
					AnalyticsManager.PrintInvalidDataError(analyticsEvent.Name, attributeName);
			}
		}

		if (analyticsEvent.NumericData != null)
		{
			foreach (var attributeName in analyticsEvent.NumericData.Keys)
			{
				// Metrics need only a non-empty name; any double value is accepted.
				if (!string.IsNullOrEmpty(attributeName))
					customEvent.AddMetric(attributeName, analyticsEvent.NumericData[attributeName]);
				else
					AnalyticsManager.PrintInvalidDataError(analyticsEvent.Name, attributeName);
			}
		}

		if (mobileAnalyticsManager != null)
			mobileAnalyticsManager.RecordEvent(customEvent);
		else
			Debug.LogError("Could not find the analytics manager. Failed to log " + analyticsEvent.Name + " event.");
	}

	private void OnApplicationPause(bool pauseStatus)
	{
		if (mobileAnalyticsManager != null)
		{
			// True means the app is going to the background, which pauses the session; false
			// resumes it.
			if (!pauseStatus)
				mobileAnalyticsManager.ResumeSession();
			else
				mobileAnalyticsManager.PauseSession();
		}
	}

	private void HandleMobileAnalyticsError(object sender, MobileAnalyticsErrorEventArgs e)
	{
		Debug.LogError(e.ErrorMessage + "\n" + e.Exception);
	}

}

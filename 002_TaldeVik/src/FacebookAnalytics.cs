/*
 * Logs Facebook connect, failed-connect and disconnect events by listening to two global
 * EventManager events; the listeners are registered in the constructor and removed in Dispose.
 * Connect and disconnect events attach a static context string that outside code sets beforehand.
 * Once logged, that context is reset to the default, so each one is used once. An unset or default
 * context makes those two events log an error and send nothing. The connect time is stored so that
 * a disconnect can report the seconds spent connected.
 */
using UnityEngine;
using System;
using TaldeVik;
using TaldeVik.Social;
using Zenject;

public class FacebookAnalytics : IDisposable
{
	public static string facebookConnectionContext = "NoContext";
	/// <summary>
	/// Realtime seconds at the last logged connect; it stays zero if no connect was logged, so
	/// TimeSpent then equals seconds since startup.
	/// </summary>
	private float loginTime;

	[Inject] private TaldeVik.Analytics.AnalyticsManager analytics;

	public FacebookAnalytics()
	{
		EventManager.AddListener<FacebookLoginResponseEventArgs>(Events.RECEIVED_LOGIN_RESPONSE_FROM_FB, HandleLoginResponseFromFacebook);
		EventManager.AddListener<EventArgs>(Events.USER_LOGGED_OUT_OF_FB, HandleLogoutFromFacebook);
	}

	private void HandleLoginResponseFromFacebook(object sender, FacebookLoginResponseEventArgs e)
	{
		if (e.IsSuccess)
		{
			LogEvent_FacebookConnected();
		}
		else
		{
			// Failures are logged with no context check and do not reset the context, so a later
			// success can still use it.
			LogEvent_FacebookConnectionFailed();
		}
	}

	private void HandleLogoutFromFacebook(object sender, EventArgs e)
	{
		LogEvent_FacebookDisconnected();
	}

	private void LogEvent_FacebookConnectionFailed()
	{
		var analyticsEvent = new TaldeVik.Analytics.AnalyticsEvent("FacebookConnectionFailed");
		analytics.LogEvent(analyticsEvent);
	} 

	private void LogEvent_FacebookConnected()
	{
		if (!TaldeVik.Analytics.AnalyticsManager.ContextIsValid(facebookConnectionContext))
		{
			return;
		}
		loginTime = Time.realtimeSinceStartup;
		var analyticsEvent = new TaldeVik.Analytics.AnalyticsEvent("FacebookConnected");
		analyticsEvent.AddData("Context", facebookConnectionContext);
		analytics.LogEvent(analyticsEvent);
		facebookConnectionContext = TaldeVik.Analytics.AnalyticsManager.defaultContext;
	}

	private void LogEvent_FacebookDisconnected()
	{
		if (!TaldeVik.Analytics.AnalyticsManager.ContextIsValid(facebookConnectionContext))
		{
			return;
		}
		double loginDisconnectTime = Time.realtimeSinceStartup;
		var analyticsEvent = new TaldeVik.Analytics.AnalyticsEvent("FacebookDisconnected");
		analyticsEvent.AddData("Context", facebookConnectionContext);
		analyticsEvent.AddData("TimeSpent", loginDisconnectTime - loginTime);
		analytics.LogEvent(analyticsEvent);
		facebookConnectionContext = TaldeVik.Analytics.AnalyticsManager.defaultContext;
	}

	public void Dispose()
	{
		EventManager.RemoveListener<FacebookLoginResponseEventArgs>(Events.RECEIVED_LOGIN_RESPONSE_FROM_FB, HandleLoginResponseFromFacebook);
		EventManager.RemoveListener<EventArgs>(Events.USER_LOGGED_OUT_OF_FB, HandleLogoutFromFacebook);
	}
}

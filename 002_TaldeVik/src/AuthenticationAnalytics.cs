/*
 * Turns authentication outcomes into analytics events. One frame after construction it subscribes
 * to the authentication service's streams, logging a success event for each true authenticated
 * value and a failure event carrying the error code. Every subscription, including the one-frame
 * delay itself, sits in one composite, so Dispose stops them together whether or not the frame has
 * passed yet.
 */
using TaldeVik.Analytics;
using TaldeVik.Security;
using System;
using UniRx;

public class AuthenticationAnalytics : IDisposable
{
	private readonly IAkamaiAuthorizationService authorizationService;

	private readonly AnalyticsManager analytics;
	
	private readonly CompositeDisposable disposables = new CompositeDisposable();

	public AuthenticationAnalytics(IAkamaiAuthorizationService authorizationService, AnalyticsManager analyticsManager)
	{
		this.authorizationService = authorizationService;
		this.analytics = analyticsManager;

		// For scenes that launch in authorized state, we need to use a 1 frame offset to listen for authorization.
		Observable.EveryUpdate()
			.First()
			.Subscribe(_ =>
			{
				// The Where filter passes only true values, so a change to unauthenticated logs
				// nothing.
				authorizationService.AuthenticationService
					.IsAuthenticated
					.Where(isAuthenticated => isAuthenticated)
					.Subscribe(isAuthenticated =>
					{
						LogEvent_UserAuthSuccess();
					}).AddTo(disposables);

				authorizationService.AuthenticationService
					.OnAuthenticationFailed
					.Subscribe(x =>
					{
						// The failure's error code is what lands under the Context key of the
						// failure event.
						LogEvent_UserAuthFail(x.ErrorCode);
					}).AddTo(disposables);
			}).AddTo(disposables);
	}

	public void LogEvent_UserAuthSuccess()
	{
		AnalyticsEvent analyticsEvent = new AnalyticsEvent("UserAuthSuccess");
		analytics.LogEvent(analyticsEvent);
	}

	public void LogEvent_UserAuthFail(string context)
	{
		var analyticsEvent = new AnalyticsEvent("UserAuthFail");
		analyticsEvent.AddData("Context", context);
		analytics.LogEvent(analyticsEvent);
	}

	public void LogEvent_UserAuthLaunched(string context)
	{
		var analyticsEvent = new AnalyticsEvent("UserAuthLaunched");
		analyticsEvent.AddData("Context", context);
		analytics.LogEvent(analyticsEvent);
	}

	public void Dispose()
	{
		disposables.Dispose();
	}
}

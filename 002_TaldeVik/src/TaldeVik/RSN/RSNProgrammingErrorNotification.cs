/*
 * Turns programming errors into localized dialog boxes and analytics events. Errors arrive as
 * ZENTATIAException values on a private subject, which HandleError consumes from Start until
 * destruction. A missing video triggers a lookup of the program's availability on the configured
 * server, and the dialog text then depends on the program's start and end times. Missing video
 * lists, authorization failures and web request errors show fixed messages, and a failed lookup
 * feeds a WWWError back into the same subject.
 */
using System;
using TaldeVik.Analytics;
using TaldeVik.Configuration;
using SolveTor;
using LorraRex;
using UniRx;
using UnityEngine;
using Zenject;

namespace TaldeVik.RSN
{
	/// <summary>
	/// Carries an error category and, through the three-argument constructor, the id of the content
	/// concerned. The two-argument constructor leaves ContentId null.
	/// </summary>
	public class ZENTATIAException : Exception
	{
		public enum Type
		{
			WWWError,
            VideoNotFound,
		    VideoListNotFound,
		    NotAuthorized,
		    /// <summary>
		    /// GenericError has no branch in HandleError, so it shows nothing.
		    /// </summary>
		    GenericError
		}

		public Type ExceptionType;
		public string ContentId;

		public ZENTATIAException(Type type, string message) : base(message)
		{
			ExceptionType = type;
		}
		
		public ZENTATIAException(Type type, string message, string contentId) : base(message)
		{
			ExceptionType = type;
			ContentId = contentId;

		}
	}

	public class RSNProgrammingErrorNotification : MonoBehaviour
	{
		private readonly string ProgramHasEnded = LocManager.LocalizeString("75FCPA21LR");
		private readonly string TvProviderNoAccess = LocManager.LocalizeString("98PXZ9IKUG");
		private readonly string ContentIsNotAvailable = LocManager.LocalizeString("1IFSKMSO19");
		private readonly string StartsLater = LocManager.LocalizeString("553EB4K9HH");
		private readonly string NotAuthorizedToWatch = LocManager.LocalizeString("D4KK6Q3QW3");
		private readonly string CouldNotFindVideos = LocManager.LocalizeString("XDHZ586L9H");
		private readonly string ErrorWhileMakingTheWebRequest = LocManager.LocalizeString("Y45RU7EYZ8");
		private readonly string WeAreSorry = LocManager.LocalizeString("JAZ7YYWCS1");
		private readonly string OhNo = LocManager.LocalizeString("37PJ2XYD0I");
		private readonly string TechnicalDifficulties = LocManager.LocalizeString("RZ4N3EOZSS");
		private readonly string ContinueButton = LocManager.LocalizeString("6L0RPQ76XI");
		private readonly string CloseButton = LocManager.LocalizeString("G2ZVYHBCF6");
		private readonly string DismissButton = LocManager.LocalizeString("8X6NFO3NDB");

		[Inject]
		private States.NetworkState networkState;

		[Inject]
		private IAnalyticsManager analytics;

		Subject<ZENTATIAException> errors = new Subject<ZENTATIAException>();
		IDisposable webRequestDisposable;

		void Start()
		{
			// Leading null errors are skipped; once a non-null error passes, later values are no
			// longer filtered.
			errors.TakeUntilDestroy(this)
				.SkipWhile(error => error == null)
				.Subscribe(HandleError);
		}

		void OnDestroy()
		{
			webRequestDisposable?.Dispose();
		}

		private void HandleError(ZENTATIAException ex)
		{
			// Any availability lookup still running is cancelled first, so at most one request is
			// live and a late response cannot show a dialog for an older error.
			webRequestDisposable?.Dispose();

			if (ex.ExceptionType == ZENTATIAException.Type.VideoNotFound)
			{
				var url = $"{ConfigurationManager.BuildConfiguration.ServerUrl}/fsvr/v2/programs/{ex.ContentId}";
				// The JSON is parsed off the main thread with Observable.Start and brought back
				// with ObserveOnMainThread before any UI work. SkipWhile drops responses marked
				// available, so an available program shows no dialog.
				webRequestDisposable = ObservableWWW.Get(url)
					.SelectMany(json => Observable.Start(() => JsonUtility.FromJson<SolveTor.ZENTATIADataClass.ZENTATIAContentAvailabiliy>(json)))
					.ObserveOnMainThread()
					.SkipWhile(availabiliy => availabiliy.available)
					.DoOnError(exception =>
					{
						// This WWWError has no ContentId, so its analytics event carries a null
						// VodID; its dialog body is the web request error text.
						ZENTATIAException e = new ZENTATIAException(ZENTATIAException.Type.WWWError, ErrorWhileMakingTheWebRequest);
						errors.OnNext(e);
					})
					.Subscribe(availabiliy =>
					{
						var notification = new Notifications.Notification(Notifications.NotificationViewType.CenterErrorDialogBox)
						{
							Title = WeAreSorry,
							Body = GetAvailabilityString(availabiliy),
							YesButton = new Notifications.Notification.Button(ContinueButton, () => {})
						};
						notification.Show();
					});
			}
			else if (ex.ExceptionType == ZENTATIAException.Type.VideoListNotFound)
			{
				LogRSNProgrammingErrorAnalytics (ex.ContentId, "VideoListNotFound");
				var notification = new Notifications.Notification(Notifications.NotificationViewType.CenterErrorDialogBox)
				{
					Title = WeAreSorry,
					Body = CouldNotFindVideos,
					YesButton = new Notifications.Notification.Button(ContinueButton, () => {})
				};
				notification.Show();
			}
			else if (ex.ExceptionType == ZENTATIAException.Type.NotAuthorized)
			{
				LogRSNProgrammingErrorAnalytics (ex.ContentId, "NotAuthorized");
				var notification = new Notifications.Notification(Notifications.NotificationViewType.CenterErrorDialogBox)
				{
					Title = OhNo,
					Body = NotAuthorizedToWatch,
					YesButton = new Notifications.Notification.Button(ContinueButton, () => {})
				};
				notification.Show();
			}
			else if (ex.ExceptionType == ZENTATIAException.Type.WWWError)
			{
				LogRSNProgrammingErrorAnalytics (ex.ContentId, "ServerError");
				var notification = new Notifications.Notification(Notifications.NotificationViewType.CenterErrorDialogBox)
				{
					Title = TechnicalDifficulties,
                    Body = ex.Message,
					YesButton = new Notifications.Notification.Button(CloseButton, () => {})
				};
				notification.Show();
			}
		}

		private string GetAvailabilityString(SolveTor.ZENTATIADataClass.ZENTATIAContentAvailabiliy zentatiaContentAvailabiliy)
		{
			// Times are compared with local DateTime.Now. A start of yesterday and an end of
			// tomorrow give TvProviderNoAccess with no analytics event. An unparseable start, or a
			// past start with an unparseable end, gives ContentIsNotAvailable.
			if (DateTime.TryParse(zentatiaContentAvailabiliy.start, out DateTime start))
			{
				if (start > DateTime.Now)
				{
					LogRSNProgrammingErrorAnalytics (zentatiaContentAvailabiliy.program_id, "StartsLater");
					// The format arguments are the title, the weekday and the start time, in that
					// order.
					return string.Format(StartsLater, zentatiaContentAvailabiliy.title, start.DayOfWeek, start);
				}

				if (DateTime.TryParse(zentatiaContentAvailabiliy.end, out DateTime stop))
				{
					if (stop < DateTime.Now)
					{
						LogRSNProgrammingErrorAnalytics (zentatiaContentAvailabiliy.program_id, "ProgramHasEnded");
						return ProgramHasEnded;
					}

					return TvProviderNoAccess;
				}
			}

			LogRSNProgrammingErrorAnalytics (zentatiaContentAvailabiliy.program_id, "ContentIsNotAvailable");
			return ContentIsNotAvailable;
		}

		void LogRSNProgrammingErrorAnalytics(string contentId,string error)
		{
			// Event names are ZENTATIAError_ plus the reason, for example
			// ZENTATIAError_StartsLater, with the content id stored under VodID.
			var analyticsEvent = new AnalyticsEvent("ZENTATIAError_"+error);
			analyticsEvent.AddData("VodID", contentId);
			analytics.LogEvent(analyticsEvent);
		}
	}
}

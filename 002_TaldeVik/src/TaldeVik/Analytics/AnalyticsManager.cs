/*
 * Central analytics sink. Every event goes through LogEvent, which stamps shared attributes such
 * as platform, device, scene, room and session, then forwards the event to the Amazon, Mixpanel
 * and Facebook services. Initialize waits for the first non-null application settings, creates the
 * three services and then polls each frame until the Amazon service reports it is initialized.
 * Events logged before then are queued and afterwards flushed in order. Some helpers read a
 * context from static fields that callers must set first; they refuse to log while it is unset and
 * reset it after logging.
 */
using Zenject;
using SolveTor;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;

namespace TaldeVik.Analytics
{
	public class AnalyticsManager : IAnalyticsManager, System.IDisposable, IInitializable
    {
		private AmazonMobileAnalyticsService _amazonMobileAnalyticsService;
		private FacebookAnalyticsService _facebookAnalyticsService;
        private global::Analytics.MixpanelAnalyticsService _mixpanelAnalyticsService;
		/// <summary>
		/// Becomes true only after the Amazon service is initialized; LogEvent sends while it is
		/// true and queues while it is false.
		/// </summary>
		private bool _servicesInitialized;
		/// <summary>
		/// Holds events logged before readiness; when flushed they go back through LogEvent and so
		/// pass through the attribute step a second time.
		/// </summary>
		private Queue<AnalyticsEvent> _servicesNotInitializeEventQueue = new Queue<AnalyticsEvent>();

		/// <summary>
		/// Injected; Initialize reads its Settings stream, so injection must be done before
		/// Initialize runs.
		/// </summary>
		[Inject] private ApplicationState applicationState;

		/// <summary>
		/// Set by callers just before the matching room-invite helper runs; each is consumed and
		/// reset to defaultContext after a successful log.
		/// </summary>
		public static string acceptRoomInviteContext;
		public static string rejectRoomInviteContext;
		/// <summary>
		/// Marks "no context"; ContextIsValid rejects it just as it rejects null or empty.
		/// </summary>
		public const string defaultContext = "NoContext";
		/// <summary>
		/// Must be set to a value other than None before LogEvent_SocialTabTutorialClosed runs;
		/// that method resets it to None.
		/// </summary>
		public static SocialTabTutorialClosedContext socialTabTutorialClosedContext;

		private readonly CompositeDisposable disposables = new CompositeDisposable();

		/// <summary>
		/// None means unset; the value's name, not its number, is what gets sent as Context.
		/// </summary>
		public enum SocialTabTutorialClosedContext
		{
			None = 0,
			Skipped = 1,
			Completed = 2,
			Closed = 3
		}

		public void Initialize()
		{
			// SkipWhile followed by First takes the first non-null settings value and then
			// completes, so the services are created only once.
			applicationState.Settings
				.SkipWhile(applicationSettings => applicationSettings == null)
				.First()
				.Subscribe(applicationSettings =>
				{
					_facebookAnalyticsService = new FacebookAnalyticsService();
					_amazonMobileAnalyticsService = new AmazonMobileAnalyticsService(this);
					_mixpanelAnalyticsService = new global::Analytics.MixpanelAnalyticsService();
					
					// Print the events later after services are ready
					Observable.FromCoroutine(WaitUntilServicesInitiated)
						.Subscribe(_ =>
						{
							// The flag is set before draining, so each dequeued event is sent
							// directly instead of being queued again.
							_servicesInitialized = true;
							Debug.LogFormat("[Analytics] Printing {0} events from event queue.",
								_servicesNotInitializeEventQueue.Count);
							// Queue is first-in first-out, so events reach the services in the
							// order they were logged.
							while (_servicesNotInitializeEventQueue.Count > 0)
							{
								LogEvent(_servicesNotInitializeEventQueue.Dequeue());
							}
						})
						.AddTo(disposables);
				})
				.AddTo(disposables);
		}

		/// <summary>
		/// Readiness depends on Amazon alone; yield return null waits one frame between checks, and
		/// the loop never ends if Amazon never initializes.
		/// </summary>
		private System.Collections.IEnumerator WaitUntilServicesInitiated()
		{
			while (!_amazonMobileAnalyticsService.IsInitialized)
			{
				yield return null;
			}
		}

		/// <summary>
		/// Main log event method. You should pass generated analytics events to this method to print in debug logs and to send
		/// to all analytics services.
		/// </summary>
		public void LogEvent(AnalyticsEvent analyticsEvent)
		{
			// Attributes are stamped before the readiness check, so a queued event records the
			// scene and room from when it happened.
			AddPerEventAttributesAndMetrics(analyticsEvent);
			if (_servicesInitialized)
			{
				if (_amazonMobileAnalyticsService != null)
				{
					_amazonMobileAnalyticsService.SendEvent(analyticsEvent);
				}
				else
				{
					Debug.LogErrorFormat("[Analytics] Cannot log {0} event to amazon because it hasn't been started yet.", analyticsEvent.Name);
				}
				// Mixpanel and Facebook are sent to whenever their objects exist; Facebook's
				// service itself drops events until its SDK is ready.
				if (_mixpanelAnalyticsService != null)
				{
					_mixpanelAnalyticsService.SendEvent(analyticsEvent);
				}
				if (_facebookAnalyticsService != null)
				{
					_facebookAnalyticsService.SendEvent(analyticsEvent);
				}
				// Printing happens only on the send path, so queued events are printed when they
				// are flushed, not when they are logged.
				PrintEventLog(analyticsEvent);
			}
			else
			{
				Debug.LogFormat("[Analytics] Adding event to queue: {0}", analyticsEvent.Name);
				_servicesNotInitializeEventQueue.Enqueue(analyticsEvent);
			}
		}

		/// <summary>
		/// Static so that services can report a bad key without holding a manager reference;
		/// FacebookAnalyticsService calls it for empty string values.
		/// </summary>
		public static void PrintInvalidDataError(string eventName, string key)
		{
			Debug.LogErrorFormat("[Analytics] One of your events has invalid data.\nEvent: {0}\nKey: {1}", eventName, key);
		}

		/// <summary>
		/// Useful data known at time of event can be added here
		/// </summary>
		/// <param name="analyticsEvent">Event add data to</param>
		private void AddPerEventAttributesAndMetrics(AnalyticsEvent analyticsEvent)
		{
			// A null event only logs an error here and gets no attributes; LogEvent itself does
			// not check for null.
			if (analyticsEvent == null)
			{
				Debug.LogError("[Analytics] Trying to add data to a null event.");
				return;
			}
			// Platform is always added; device model and scene name are added only when they are
			// non-null.
			analyticsEvent.AddData("Platform", PlatformManager.GetCurrentPlatformName());
			if (SystemInfo.deviceModel != null)
			{
				analyticsEvent.AddData("DetailDeviceModel", SystemInfo.deviceModel);
			}
			UnityEngine.SceneManagement.Scene scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene();
			if (scene.name != null)
			{
				analyticsEvent.AddData("SceneID", scene.name);
			}
			// Room fields are added only while in a Photon room, and only when the caller has not
			// already set them, so the muting and friend-list events keep their own NumberOfUsers.
			if (PhotonNetwork.inRoom)
			{
				if (!analyticsEvent.ContainsKey("RoomId"))
				{
					analyticsEvent.AddData("RoomId", PhotonNetwork.room.name);
				}
				if (!analyticsEvent.ContainsKey("NumberOfUsers"))
				{
					// Subtracting one counts the other users without the local player: a room with
					// PlayerCount 4 reports 3.
					analyticsEvent.AddData("NumberOfUsers", PhotonNetwork.room.PlayerCount - 1);
				}
			}

			// Session stuff
			analyticsEvent.AddData("LifetimeID", SessionAnalytics.LifetimeSessionGuid.ToString());
			analyticsEvent.AddData("FocusID", SessionAnalytics.FocusSessionIndex);
        }

		private void PrintEventLog(AnalyticsEvent analyticsEvent)
		{
			// Gated by a debug-options toggle; string entries print before numeric ones, each as
			// "key : value" on its own line.
			if (SROptions.Current.AnalyticsLogsEnabled)
			{
				string eventLogText = "[Analytics]" + analyticsEvent.Name + "\n";
				foreach (string key in analyticsEvent.StringData.Keys.ToArray())
				{
					eventLogText += string.Format("{0} : {1}\n", key, analyticsEvent.StringData[key]);
				}
				foreach (string key in analyticsEvent.NumericData.Keys.ToArray())
				{
					eventLogText += string.Format("{0} : {1}\n", key, analyticsEvent.NumericData[key]);
				}
				Debug.Log(eventLogText);
			}
		}

		public void Dispose()
		{
			// Disposing also cancels the settings wait or the readiness poll if either is still
			// pending.
			disposables.Dispose();
		}

		#region AnalyticsEvents
		#region Nav
		public void LogEvent_TabSelected(string tabName)
		{
			var analyticsEvent = new AnalyticsEvent("TabSelected");
			analyticsEvent.AddData("NavIndex", tabName);
			LogEvent(analyticsEvent);
		}

		public void LogEvent_NextPage(int pageNumber)
		{
			var analyticsEvent = new AnalyticsEvent("NextPage");
			// The page number goes under NavIndex as a number, while TabSelected puts a string
			// under the same key.
			analyticsEvent.AddData("NavIndex", pageNumber);
			LogEvent(analyticsEvent);
		}

		public void LogEvent_PreviousPage(int pageNumber)
		{
			var analyticsEvent = new AnalyticsEvent("PreviousPage");
			analyticsEvent.AddData("NavIndex", pageNumber);
			LogEvent(analyticsEvent);
		}
		#endregion

		#region Gateway
		public void LogEvent_ContentSelected(string gameId)
		{
			var analyticsEvent = new AnalyticsEvent("ContentSelected");
			analyticsEvent.AddData("GameID", gameId);
			LogEvent(analyticsEvent);
		}
		#endregion

		#region Cardboard
		public void LogEvent_PlatformChanged(double modeTimeSpent)
		{
			var analyticsEvent = new AnalyticsEvent("PlatformChanged");
			// Platform is also added by the attribute step that LogEvent runs on this event.
			analyticsEvent.AddData("Platform", PlatformManager.GetCurrentPlatformName());
			analyticsEvent.AddData("TimeSpent", modeTimeSpent);
			LogEvent(analyticsEvent);
		}
		#endregion

		#region Store
		public void LogEvent_ProductSelected(string productName)
		{
			var analyticsEvent = new AnalyticsEvent("ProductSelected");
			analyticsEvent.AddData("ProductName", productName);
			LogEvent(analyticsEvent);
		}

		public void LogEvent_ProductBuySelected(string productName)
		{
			var analyticsEvent = new AnalyticsEvent("ProductBuySelected");
			analyticsEvent.AddData("ProductName", productName);
			LogEvent(analyticsEvent);
		}
		#endregion

		#region VR
		public void LogEvent_InitialCardboardModeSelection(bool isVRmode)
		{
			// The bool becomes a mode name: true sends Cardboard and false sends MagicWindow.
			var modeStr = isVRmode ? "Cardboard" : "MagicWindow";
			var analyticsEvent = new AnalyticsEvent("InitialCardboardModeSelection");
			analyticsEvent.AddData("InitiaCardboardMode", modeStr);
			LogEvent(analyticsEvent);
		}

		public void LogEvent_VideoTutorialSkipped(float secondsWatched)
		{
			var analyticsEvent = new AnalyticsEvent("VideoTutorialSkipped");
			analyticsEvent.AddData("TimeSpent", secondsWatched);
			LogEvent(analyticsEvent);
		}

		public void LogEvent_VideoTutorialCompleted()
		{
			var analyticsEvent = new AnalyticsEvent("VideoTutorialCompleted");
			LogEvent(analyticsEvent);
		}
		#endregion

		#region Avatar
		public void LogEvent_AvatarCustomizationEntered(string methodOfEntry)
		{
			var analyticsEvent = new AnalyticsEvent("AvatarCustomizationEntered");
			analyticsEvent.AddData("Context", methodOfEntry);
			LogEvent(analyticsEvent);
		}

		public void LogEvent_AvatarCustomizationExited(double timeSpent, string methodOfExit)
		{
			var analyticsEvent = new AnalyticsEvent("AvatarCustomizationExited");
			analyticsEvent.AddData("Context", methodOfExit);
			analyticsEvent.AddData("TimeSpent", timeSpent);
			LogEvent(analyticsEvent);
		}

		public void LogEvent_AvatarCustomizationRandomized()
		{
			var analyticsEvent = new AnalyticsEvent("AvatarCustomizationRandomized");
			LogEvent(analyticsEvent);
		}

		public void LogEvent_AvatarCustomizationSaved(string customizationType, string customizationName, string eventGroupHash)
		{
			var analyticsEvent = new AnalyticsEvent("AvatarCustomizationSaved");
			analyticsEvent.AddData("CustomizationType", customizationType);
			analyticsEvent.AddData("CustomizationName", customizationName);
			analyticsEvent.AddData("EventGroupHash", eventGroupHash);
			LogEvent(analyticsEvent);
		}

		public void LogEvent_AvatarCustomizationChanged(string customizationType, string customizationName)
		{
			var analyticsEvent = new AnalyticsEvent("AvatarCustomizationChanged");
			analyticsEvent.AddData("CustomizationType", customizationType);
			analyticsEvent.AddData("CustomizationName", customizationName);
			LogEvent(analyticsEvent);
		}
		#endregion

		#region Muting
		public void LogEvent_OtherUserMuted(int numberOfUsersCurrentlyMuted)
		{
			var analyticsEvent = new AnalyticsEvent("OtherUserMuted");
			analyticsEvent.AddData("NumberOfUsers", numberOfUsersCurrentlyMuted);
			LogEvent(analyticsEvent);
		}

		public void LogEvent_OtherUserUnmuted(int numberOfUsersCurrentlyMuted)
		{
			var analyticsEvent = new AnalyticsEvent("OtherUserUnmuted");
			analyticsEvent.AddData("NumberOfUsers", numberOfUsersCurrentlyMuted);
			LogEvent(analyticsEvent);
		}

		public void LogEvent_SelfMuted(int numberOfUsersCurrentlyMuted)
		{
			var analyticsEvent = new AnalyticsEvent("SelfMuted");
			analyticsEvent.AddData("NumberOfUsers", numberOfUsersCurrentlyMuted);
			LogEvent(analyticsEvent);
		}

		public void LogEvent_SelfUnmuted(int numberOfUsersCurrentlyMuted)
		{
			var analyticsEvent = new AnalyticsEvent("SelfUnmuted");
			analyticsEvent.AddData("NumberOfUsers", numberOfUsersCurrentlyMuted);
			LogEvent(analyticsEvent);
		}
		#endregion

		#region Social
		public void LogEvent_SentRoomInvite(string targetUserID)
		{
			var analyticsEvent = new AnalyticsEvent("SentRoomInvite");
			analyticsEvent.AddData("TargetUserID", targetUserID);
			LogEvent(analyticsEvent);
		}

		public void LogEvent_RoomInviteAccepted(string targetUserID)
		{
			// When the context is null, empty or default, the event is dropped with an error and
			// the context is left unchanged.
			if (!AnalyticsManager.ContextIsValid(acceptRoomInviteContext))
			{
				return;
			}
			var analyticsEvent = new AnalyticsEvent("RoomInviteAccepted");
			analyticsEvent.AddData("Context", acceptRoomInviteContext);
			analyticsEvent.AddData("TargetUserID", targetUserID);
			LogEvent(analyticsEvent);

			// The reset means a second accept without a freshly set context is rejected.
			acceptRoomInviteContext = AnalyticsManager.defaultContext;
		}

		public void LogEvent_RoomInviteRejected()
		{
			// The same consume-once rule as accepting: an invalid context drops the event, and a
			// valid one is reset after sending.
			if (!AnalyticsManager.ContextIsValid(rejectRoomInviteContext))
			{
				return;
			}
			var analyticsEvent = new AnalyticsEvent("RoomInviteRejected");
			analyticsEvent.AddData("Context", rejectRoomInviteContext);
			LogEvent(analyticsEvent);

			rejectRoomInviteContext = AnalyticsManager.defaultContext;
		}

		public void LogEvent_FriendListRefreshed(int numberOfFriends, int totalNumberOfUsers)
		{
			var analyticsEvent = new AnalyticsEvent("FriendListRefreshed");
			analyticsEvent.AddData("NumberOfFriends", numberOfFriends);
			analyticsEvent.AddData("NumberOfUsers", totalNumberOfUsers);
			LogEvent(analyticsEvent);
		}
		#endregion

		#region Validation
		/// <summary>
		/// Also logs an error when it rejects a context, so callers only need to return.
		/// </summary>
		public static bool ContextIsValid(string context)
		{
			if (string.IsNullOrEmpty(context) || context == AnalyticsManager.defaultContext)
			{
				Debug.LogError("The context field of this event is invalid");
				return false;
			}
			return true;
		}

		/// <summary>
		/// Overwrites the referenced variable with defaultContext, whatever it held, which marks it
		/// as unset for ContextIsValid.
		/// </summary>
		public static void SanitizeContext(ref string context)
		{
			context = AnalyticsManager.defaultContext;
		}
        #endregion

        #region SocialTabTutorial

        public void LogEvent_SocialTabTutorialCompleted()
        {
            var analyticsEvent = new AnalyticsEvent("SocialTabTutorialCompleted");
            LogEvent(analyticsEvent);
        }

        public void LogEvent_SocialTabTutorialActivatedManually()
        {
            var analyticsEvent = new AnalyticsEvent("SocialTabTutorialActivatedManually");
            LogEvent(analyticsEvent);
        }

        public void LogEvent_SocialTabTutorialClosed(int page, float time)
        {
            // None means no caller recorded why the tutorial closed, so the event is dropped.
            if (socialTabTutorialClosedContext == SocialTabTutorialClosedContext.None)
            {
                Debug.LogError("SocialTabTutorialClosed was called when context is invalid. Be sure to set socialTabTutorialClosedContext before this is method is raised.");
                return;
            }
            var analyticsEvent = new AnalyticsEvent("SocialTabTutorialClosed");
            // The page number is stored under the shared GenericMetricValue key.
            analyticsEvent.AddData("GenericMetricValue", page);
            analyticsEvent.AddData("TimeSpent", time);
            // ToString sends the enum name, for example Skipped or Closed.
            analyticsEvent.AddData("Context", socialTabTutorialClosedContext.ToString());
            LogEvent(analyticsEvent);
            socialTabTutorialClosedContext = SocialTabTutorialClosedContext.None;
        }

        public void LogEvent_SocialTabTutorialPageFlipped(int pageNo, float time)
        {
            var analyticsEvent = new AnalyticsEvent("SocialTabTutorialPageFlipped");
            analyticsEvent.AddData("GenericMetricValue", pageNo);
            analyticsEvent.AddData("TimeSpent", time);
            LogEvent(analyticsEvent);
        }

        #endregion

        #region Video

        public void LogEvent_VideoStopped(string videoId, string povID, string videoState, double videoSeconds)
        {
            var analyticsEvent = new AnalyticsEvent("VideoStopped");
            analyticsEvent.AddData("VodID", videoId);
            analyticsEvent.AddData("CameraID", povID);
            // The video state is sent under the CategoryId key.
            analyticsEvent.AddData("CategoryId", videoState);
            analyticsEvent.AddData("VideoSeconds", videoSeconds);
            LogEvent(analyticsEvent);
        }

        public void LogEvent_VideoPlayed(string videoId, string videoState, string povID)
        {
            var analyticsEvent = new AnalyticsEvent("VideoPlayed");
            analyticsEvent.AddData("VodID", videoId);
            // The key order differs from the parameter order here: povID becomes CameraID and
            // videoState becomes CategoryId.
            analyticsEvent.AddData("CameraID", povID);
            analyticsEvent.AddData("CategoryId", videoState);
            LogEvent(analyticsEvent);
        }
        #endregion

        #region Browse Tab

        public void LogEvent_CategorySelected(string categoryId)
        {
            var analyticsEvent = new AnalyticsEvent("CategorySelected");
            analyticsEvent.AddData("CategoryId", categoryId);
            LogEvent(analyticsEvent);
        }

        public void LogEvent_VODPlayed(string vodName, string vodId, string cameraID)
        {
            var analyticsEvent = new AnalyticsEvent("VODPlayed");
            analyticsEvent.AddData("VODType", vodName);
            analyticsEvent.AddData("VodID", vodId);
            analyticsEvent.AddData("CameraID", cameraID);
            LogEvent(analyticsEvent);
        }

        public void LogEvent_VODStopped(string vodName, string vodId, string cameraID, double videoSeconds)
        {
            var analyticsEvent = new AnalyticsEvent("VODStopped");
            analyticsEvent.AddData("VODType", vodName);
            analyticsEvent.AddData("VodID", vodId);
            analyticsEvent.AddData("CameraID", cameraID);
            analyticsEvent.AddData("VideoSeconds", videoSeconds);
            LogEvent(analyticsEvent);
        }

        /// <summary>
        /// Sent under the VODStopped name, like LogEvent_VODStopped, but without a VODType entry.
        /// </summary>
        public void LogEvent_ClipStopped(string vodId, string cameraID, double videoSeconds)
        {
            var analyticsEvent = new AnalyticsEvent("VODStopped");
            analyticsEvent.AddData("VodID", vodId);
            analyticsEvent.AddData("CameraID", cameraID);
            analyticsEvent.AddData("VideoSeconds", videoSeconds);
            LogEvent(analyticsEvent);
        }

        /// <summary>
        /// Sent under the VODPlayed name with a CategoryId instead of a VODType entry.
        /// </summary>
        public void LogEvent_ClipPlayed(string vodId, string cameraID, string categoryId)
        {
            var analyticsEvent = new AnalyticsEvent("VODPlayed");
            analyticsEvent.AddData("VodID", vodId);
            analyticsEvent.AddData("CameraID", cameraID);
            analyticsEvent.AddData("CategoryId", categoryId);
            LogEvent(analyticsEvent);
        }
        #endregion
        #endregion
    }
}

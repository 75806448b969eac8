using TaldeVik.Data;
using TaldeVik.Data.Repositories;
using SolveTor;
using Redux;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;

namespace TaldeVik.Environment
{
	/// <summary>
	/// Detect if an environment has issues such as bad data (video no longer exists always)
	/// </summary>
	public class EnvironementErrorCatcher : MonoBehaviour, IDisposable
	{
		[Inject] private EnvironmentProvider environmentProvider = null;
		[Inject] private Store store = null;
		[Inject] private ApplicationState applicationState = null;

		private IDisposable timer;

		/// <summary>
		/// Time in sec between each game condition check
		/// </summary>
		private const int CheckForErrorTimerSec = 20;

		/// <summary>
		/// List of all the environment that encounter issue earlier in runtime
		/// We keep track of those environment to not load them again
		/// </summary>
		private List<Content> blackListedEnvironements = new List<Content>();

		private string refreshNow;
		private Notifications.Notification videoUnpublished;
		private Notifications.Notification videoReplaced;

		private bool disableErrorCatch;
		public bool SkipErrorCatch
		{
			get => disableErrorCatch;
			set => disableErrorCatch = value;
		}

		private void Awake()
		{
			SkipErrorCatch = true;
		}

		public void Start()
		{
			refreshNow = LorraRex.LocManager.LocalizeString("REFRESH_NOW_BUTTON");

			videoReplaced = new Notifications.Notification(Notifications.NotificationViewType.CenterErrorDialogBox)
				{Title = LorraRex.LocManager.LocalizeString(TaldeVik.ObjectAliases.GAME_ENGINE_ERROR_TITLE), Body = LorraRex.LocManager.LocalizeString("VIDEO_REPLACED_ON_BACKEND_ERROR")};
			videoUnpublished = new Notifications.Notification(Notifications.NotificationViewType.CenterErrorDialogBox)
				{Title = LorraRex.LocManager.LocalizeString(TaldeVik.ObjectAliases.GAME_ENGINE_ERROR_TITLE), Body = LorraRex.LocManager.LocalizeString(TaldeVik.ObjectAliases.VIDEO_UNPUBLISHED_ON_BACKEND_ERROR)};

			environmentProvider.CurrentContentVideo
				.TakeUntilDestroy(this)
				.Where(environment => environment != null)
				.Where(env => IsCurrentEnvironementBlackListed())
				.Where(_ => !SkipErrorCatch)
				.Do(environment => { Notifications.NotificationsManager.CloseAllViewsOfType(Notifications.NotificationViewType.CenterErrorDialogBox); })
				.Subscribe(environment =>
				{
					// Display message
					videoUnpublished.Show();
				});

			StartErrorCatcher();
		}

		/// <summary>
		/// Check every X secs if current environment has any issue
		/// </summary>
		private void StartErrorCatcher()
		{
			string videoUrl = String.Empty;

			if (timer != null)
				timer.Dispose();

			timer = Observable
				.Interval(TimeSpan.FromSeconds(CheckForErrorTimerSec), Scheduler.ThreadPool)
				.TakeUntilDestroy(this)
				.ObserveOnMainThread()
				.SelectMany(_ => Api.GetLatestPovs())
				.Where(povs => povs != null)
				.Where(_ => !SkipErrorCatch)
				.OnErrorRetry()
				.SelectMany(povs =>
				{
					return povs.Where(gamePov => environmentProvider.CurrentContent?.Value != null && environmentProvider.CurrentContent.Value.id == gamePov.ID).Select(gamePov => gamePov.videoDataList).Where(_ => !SkipErrorCatch).Where(newVideos =>
					{
						bool shouldReload = false;

						string debugMessage = string.Empty;

						VideoData currentVideo = environmentProvider.CurrentContentVideo.Value?.Videos?.FirstOrDefault();

						if ((currentVideo == null && newVideos.Length > 0) || (currentVideo != null && newVideos.Length < 1))
						{
							debugMessage = "The video has been nullified on the backend or a new video object is available";
							shouldReload = true;
						}

						if (currentVideo != null && newVideos.Length > 0 && newVideos.All(video => (video.uri.ToLowerInvariant()).GetHashCode() != (currentVideo.uri.ToLowerInvariant()).GetHashCode()))
						{
							debugMessage = String.Format("The video url has been changed from {0} to {1}", currentVideo.uri, newVideos.FirstOrDefault()?.uri);
							shouldReload = true;
						}

						videoUrl = newVideos != null ? newVideos.FirstOrDefault()?.uri : null;

						Debug.Log(String.Format("[EnvironementErrorCatcher] Result: {0} because {1}", shouldReload, debugMessage));

						return shouldReload; //We return if we should reload the video
					}).Select(_ => povs);
				})
				.SubscribeOnMainThread()
				.Subscribe((povList) =>
				{
					if (String.IsNullOrEmpty(videoUrl))
					{
						//No Stream URL was found in the updated povs
						//This means that this Content could have been unpublished or some other issue
						//Since we don't know if the current stream url is valid we will assume the stream has a break
						AddBlackListedEnvironement(environmentProvider.CurrentContent.Value);
						videoUnpublished.Show();
						StartErrorCatcher();
						return;
					}

					//ANOTHER RESOLVABLE ERROR (After 5 sec)
					//Here we are only displaying a warning since we can recover the stream using the new url
					//Warning the user and automatically reloading the game after 5 sec
					var videoReplacedTimer = videoReplaced.Show(TimeSpan.FromSeconds(5d), () =>
						{
							//AUTO CLOSE AND REFRESH WHEN 5 SEC HAS PASSED
							//Reload the Game
							ReloadPov(povList);
						})
						.Subscribe();

					//MANUAL REFRESH buttON
					videoReplaced.YesButton = new Notifications.Notification.Button(refreshNow, () =>
					{
						//MANUAL CLOSE AND REFRESH
						//Imediatly stop the timer
						videoReplacedTimer.Dispose();

						//Reload the game
						ReloadPov(povList);
					});
				}, Debug.LogError);
		}

		/// <summary>
		/// A way to refresh the game easily
		/// </summary>
		private void ReloadPov(GamePOV[] povList)
		{
			//Reload Game
			UnityEngine.SceneManagement.SceneManager.LoadScene("Taldevik");
		}

		/// <summary>
		/// Adds the bad environement to the black list
		/// </summary>
		/// <param name="environement"></param>
		private void AddBlackListedEnvironement(Content environement)
		{
			if (blackListedEnvironements == null)
				return;

			blackListedEnvironements.Add(environement);
		}

		/// <summary>
		/// Check if the environement is blacklisted
		/// </summary>
		public bool IsCurrentEnvironementBlackListed()
		{
			return blackListedEnvironements?.Contains(environmentProvider.CurrentContent.Value) == true;
		}

		/// <summary>
		/// Dispose this object
		/// </summary>
		public void Dispose()
		{
			if (timer != null)
				timer.Dispose();
		}
	}
}

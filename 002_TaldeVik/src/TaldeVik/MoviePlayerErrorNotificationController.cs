/*
 * Watches the injected media player's events and shows localized error dialogs. One dialog appears
 * when playback reports an error and is hidden once the player is ready or starts. The other
 * appears when the player has stayed stalled for more than MaxBufferingTime seconds. The
 * subscriptions made in OnEnable end at OnDisable, and any change to non-null current content
 * closes every open center error dialog.
 */
using TaldeVik.Environment;
using TaldeVik.Notifications;
using LorraRex;
using RenderHeads.Media.AVProVideo;
using UniRx;
using UnityEngine;
using Zenject;

namespace TaldeVik
{
	public class MoviePlayerErrorNotificationController : MonoBehaviour
	{
		private readonly string Dismiss = LocManager.LocalizeString("8X6NFO3NDB");

		[Inject]
		RenderHeads.Media.AVProVideo.MediaPlayer moviePlayer;

		[Inject]
		EnvironmentProvider environmentProvider;

		/// <summary>
		/// Holds the last event type received; the buffering timer reads it every frame.
		/// </summary>
		MediaPlayerEvent.EventType playerState;

		/// <summary>
		/// Seconds of continuous stalling, in unscaled time, before the buffering dialog appears.
		/// </summary>
		private const float MaxBufferingTime = 15;

		private float bufferingTime;

		private Notification videoErrorNotification;
		private Notification videoMaxBufferingNotification;

		private void Awake()
		{
			videoErrorNotification = new Notification(NotificationViewType.CenterErrorDialogBox)
			{
				Title = LocManager.LocalizeString("0Z79W9DTVB"),
				Body = LocManager.LocalizeString("L4P5IANMWF"),
				YesButton = new Notification.Button(Dismiss, () => { })
			};

			videoMaxBufferingNotification = new Notification(NotificationViewType.CenterErrorDialogBox)
			{
				Title = LocManager.LocalizeString("TCYC69SJJQ"),
				Body = LocManager.LocalizeString("6L8GUS2LFZ"),
				YesButton = new Notification.Button(Dismiss, () => { })
			};
		}

		void OnEnable()
		{
			moviePlayer.Events.AddListener(HandleStateChanged);
			
			// Clean up all notifications when program changes
			environmentProvider.CurrentContent
				.TakeUntilDisable(this)
				.Where(env => env != null)
				.Subscribe(env =>
				{
					NotificationsManager.CloseAllViewsOfType(NotificationViewType.CenterErrorDialogBox);
				});

			// Video Max Buffering case
			var maxBufferDuration = Observable.EveryUpdate()
				.TakeUntilDisable(this)
				.Select( _ =>
				{
					// Stalled time accumulates across frames and any other state resets it to
					// zero. So a 10 s stall, then ReadyToPlay, then another 10 s stall never
					// reaches 15. Once past 15 s, each further stalled frame passes the filter and
					// calls Show again.
					if (playerState == MediaPlayerEvent.EventType.Stalled)
					{
						bufferingTime += Time.unscaledDeltaTime;
					}
					else
					{
						bufferingTime = 0;
					}

					return bufferingTime > MaxBufferingTime;
				})
				.Where(videoMaxBuffering => videoMaxBuffering)
				.Where(_ => videoMaxBufferingNotification != null);

			maxBufferDuration.Subscribe( _ =>
			{
				videoMaxBufferingNotification.Show();
			});
		}

		void OnDisable()
		{
			// This pairs with the AddListener in OnEnable, so re-enabling does not register the
			// handler twice.
			moviePlayer.Events.RemoveListener(HandleStateChanged);
		}

		private void HandleStateChanged(RenderHeads.Media.AVProVideo.MediaPlayer player, MediaPlayerEvent.EventType eventType, ErrorCode errorCode)
		{
			playerState = eventType;

			if (eventType == MediaPlayerEvent.EventType.Error)
			{
				ShowVideoError(recoverable: false, errorCode.ToString());
			}
			else if (eventType == MediaPlayerEvent.EventType.ReadyToPlay || eventType == MediaPlayerEvent.EventType.Started)
			{
				videoErrorNotification.Hide();
			}
		}

		private void ShowVideoError(bool recoverable, string message)
		{
			// Only non-recoverable errors open the dialog, and HandleStateChanged always passes
			// false.
			if (!recoverable)
			{
				videoErrorNotification.Show();
			}
		}
	}
}

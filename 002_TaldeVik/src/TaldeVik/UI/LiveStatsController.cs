/*
 * Drives the live basketball stats overlay for whatever content is playing. Each CurrentContent
 * change resets everything. Content carrying the stats keyword then supplies a URL that the
 * downloader polls every LiveStatsRefreshInterval seconds. Each downloaded JSON string is
 * deserialized over several frames into a timestamped entry on statsQueue. StatsDelayedPlayer
 * drains that queue: the first entry goes to both views at once, and later ones only after they
 * are statsDelay seconds old. ResetState replaces statsQueue and clears statsCompositeDisposable,
 * so playback and polling for old content stop when the content changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ModestTree;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Zenject;
using Object = System.Object;

namespace TaldeVik.UI
{
	public class LiveStatsController : MonoBehaviour
	{
		/// <summary>
		/// Pairs a parsed stats snapshot with the local time it arrived, which the delayed player
		/// compares against the delay.
		/// </summary>
		private struct StatsElement
		{
			public StatsElement(DateTime receiveTime, SolveTor.BrilaRenBasketballStatsAPI.BrileVexGameLiveStatsDataClass statsData)
			{
				this.receiveTime = receiveTime;
				this.statsData = statsData;
			}

			public readonly DateTime receiveTime;
			public readonly SolveTor.BrilaRenBasketballStatsAPI.BrileVexGameLiveStatsDataClass statsData;
		}

		#region subscriptions
		IDisposable videoChangedDisposable;
		IDisposable menuShowingDisposable;
		
		
		#endregion
		

		#region Gaming vars
		Data.Content currentContent;
		/// <summary>
		/// Set on the first successful download for the current content, so the panels fade in only
		/// once; ResetState clears it.
		/// </summary>
		private bool statsAvailable;
		private bool programmingListVisible;

		/// <summary>
		/// Holds the first-entry watcher and the per-second interval of the current delayed player,
		/// so both can be cleared together on reset or destroy.
		/// </summary>
		CompositeDisposable statsCompositeDisposable = new CompositeDisposable();
		/// <summary>
		/// ResetState replaces this queue instead of clearing it, so a deserialization still
		/// running for old content keeps the old reference and cannot feed the new playback.
		/// </summary>
		private Queue<StatsElement> statsQueue = new Queue<StatsElement>();
		
		private const string StatsKeyword = "live_stats_url";
		
		/// <summary>
		/// Seconds between polls of the stats URL.
		/// </summary>
		[SerializeField] float LiveStatsRefreshInterval = 10;
        
		[SerializeField]
		private CanvasGroup TeamStatsView;
		[SerializeField]
		private CanvasGroup PlayerStatsView;
		[SerializeField]
		private CanvasGroup toggleButtons;
		[SerializeField]
		private StatsToggle teamStatsToggle;
		[SerializeField]
		private StatsToggle playerStatsToggle;

		List<CanvasGroup> panelGroups;
		[Inject] private States.ScreenState screenState;
		[Inject] Environment.EnvironmentProvider environmentProvider;

		#endregion

		private Utils.DownloadAndParseFromURL RSNBasketballLiveStatsDownloader;
		private ITeamStatsReceiver teamStatsViewReceiver;
		private IPlayerStatsReceiver statsViewReceiver;


		private void Start()
		{
			// All three panels start invisible and fade in only once data has arrived.
			TeamStatsView.alpha = PlayerStatsView.alpha = toggleButtons.alpha = 0;
			teamStatsViewReceiver = TeamStatsView.GetComponent<ITeamStatsReceiver>();
			statsViewReceiver = PlayerStatsView.GetComponent<IPlayerStatsReceiver>();
            
			panelGroups = new List<CanvasGroup>()
			{
				TeamStatsView,
				PlayerStatsView,
				toggleButtons
			};

			teamStatsToggle.Init(TeamStatsView);
			playerStatsToggle.Init(PlayerStatsView);

			// If no downloader is set, one is added as a component on this object at runtime.
			if (RSNBasketballLiveStatsDownloader == null)
			{
				RSNBasketballLiveStatsDownloader = gameObject.AddComponent<Utils.DownloadAndParseFromURL>();
			}

			// Order matters here: ResetState nulls currentContent, so currentContent is assigned
			// after it, and the delay read for StatsDelayedPlayer depends on that assignment. A
			// null or keyword-less content still resets and hides the panels but starts nothing.
			videoChangedDisposable = environmentProvider.CurrentContent
				.TakeUntilDestroy(this)
				.Do(_ => ResetState())
				.Where(video => video != null)
				.Where(video => video.HasKeyword(StatsKeyword))
				.Do(video => currentContent = video)
				.Select(statsVideo => statsVideo.GetKeywordOfType(StatsKeyword).name)
				.Do(_ => StatsDelayedPlayer(currentContent.GetDelayStatsBy()))
				.Subscribe(StartLiveStatsDownload);
		}
		
		/// <summary>
		/// Discards queued snapshots, stops playback and polling, empties both views and fades the
		/// panels out.
		/// </summary>
		private void ResetState()
		{
			statsAvailable = false;
			programmingListVisible = false;
			statsQueue = new Queue<StatsElement>();
			
			DisposeStatsDisposable();
			ClearStats();
			HideStats();
		}

		private void ClearStats()
		{
			teamStatsViewReceiver.Clear();
			statsViewReceiver.Clear();
			RSNBasketballLiveStatsDownloader.StopRefresh();
			currentContent = null;
		}

		private void HideStats()
		{
			teamStatsToggle.SetIsShowing(false);
			playerStatsToggle.SetIsShowing(false);

			StartCoroutine(Utils.UnityUtils.FadePanels(panelGroups));
		}

		private void ShowStats()
		{
			teamStatsToggle.SetIsShowing(true);
			playerStatsToggle.SetIsShowing(true);

			StartCoroutine(Utils.UnityUtils.FadePanels(panelGroups, true));
		}

		private void OnDestroy()
		{
			if (videoChangedDisposable != null)
				videoChangedDisposable.Dispose();
			if (menuShowingDisposable != null)
				menuShowingDisposable.Dispose();
			
			DisposeStatsDisposable();
		}

		public void StartLiveStatsDownload(string liveStatsUrl)
		{
			// Polling repeats every LiveStatsRefreshInterval seconds; successes go to
			// LiveStatsDownloadCb and failures go to DownloadError.
			RSNBasketballLiveStatsDownloader.StartWebRequest(liveStatsUrl, true, intervalDelay: LiveStatsRefreshInterval, ResultCallBackfunction: LiveStatsDownloadCb, ErrorCallbackFunction: DownloadError);
		}
		
		/// <summary>
		/// Advances the deserialize job one step per frame, yielding until it finishes. A null
		/// result adds nothing to the queue.
		/// </summary>
		private IEnumerator DeserializeStats(string result)
		{
			// Captured before waiting; see the note on statsQueue.
			var targetQueue = statsQueue;
			var job = new DeserializeJob<SolveTor.BrilaRenBasketballStatsAPI.BrileVexGameLiveStatsDataClass>(result);
			var waitFor = job.WaitFor();
			while (waitFor.MoveNext())
			{
				yield return null;
			}

			var BrileVexGameLiveStatsData = job.output;

			if (BrileVexGameLiveStatsData == null) yield break;
			targetQueue.Enqueue(new StatsElement(DateTime.Now, BrileVexGameLiveStatsData));
		}

		private void DisposeStatsDisposable()
		{
			// Clear disposes every subscription but leaves the composite usable for the next
			// AddTo, which Dispose would not.
			if (statsCompositeDisposable != null && !statsCompositeDisposable.IsEmpty())
			{
				statsCompositeDisposable.Clear();
			}
		}
		
		/// <summary>
		/// Checks each frame until the queue holds an entry and shows that first entry straight
		/// away. After that, it checks the oldest entry once per second and shows it once it is
		/// older than statsDelay seconds. Example: with a delay of 30, an entry received at t = 100
		/// s is shown on the first tick after t = 130 s. At most one entry leaves per tick.
		/// </summary>
		private void StatsDelayedPlayer(float statsDelay)
		{
			// Stops any previous player so that two players never drain the same queue.
			DisposeStatsDisposable();
			
			Observable
				.EveryUpdate()
				.TakeUntilDestroy(this)
				.Where(_ => !statsQueue.IsEmpty())
				.First()
				.Subscribe(_ =>
				{
					Debug.Log("[RSN Live Stats] Show first stats");
					var element = statsQueue.Dequeue();
					teamStatsViewReceiver.Receive(element.statsData);
					statsViewReceiver.Receive(element.statsData);
					// The interval stops when this component is disabled.
					Observable.Interval(TimeSpan.FromSeconds(1))
						.TakeUntilDisable(this)
						.Subscribe(__ =>
						{
							if (statsQueue != null && statsQueue.Count > 0)
							{
								var peekElement = statsQueue.Peek();
								// Peek keeps an entry that is not yet due at the head, and later
								// entries wait behind it.
								if (DateTime.Now.Subtract(TimeSpan.FromSeconds(statsDelay)) > peekElement.receiveTime)
								{
									Debug.Log("[RSN Live Stats] Show delayed stats");

									teamStatsViewReceiver.Receive(peekElement.statsData);
									statsViewReceiver.Receive(peekElement.statsData);
									statsQueue.Dequeue();
								}
							}
						})
						.AddTo(statsCompositeDisposable);
				})
				.AddTo(statsCompositeDisposable);
		}

		/// <summary>
		/// Called on every successful poll. The panels are shown only on the first success for the
		/// current content, and this is skipped while programmingListVisible is set.
		/// </summary>
		private void LiveStatsDownloadCb(string json_string)
		{
			
			if (!statsAvailable)
			{
                
				if (!programmingListVisible)
				{
					ShowStats();
				}
				statsAvailable = true;
			}

			// Deserialization runs as a micro coroutine on the main thread dispatcher rather than
			// on this component.
			MainThreadDispatcher.StartUpdateMicroCoroutine(DeserializeStats(json_string));
		}

		private void DownloadError(string error)
		{
			// A failed poll schedules a single retry after 60 real-time seconds.
			MainThreadDispatcher.StartUpdateMicroCoroutine(RetryLiveStatsPull());
		}

		IEnumerator RetryLiveStatsPull()
		{
			// after 1 minute retry live stat
			yield return new WaitForSecondsRealtime(60);
			RSNBasketballLiveStatsDownloader.StartWebRequest();
		}
	}
}

/*
 * Builds the audio-track picker for the playing video. It takes media player events (first frame
 * ready, closing) and the environment's current content video, which tells it whether the video is
 * a mosaic. From these it decides whether to show the picker. When a video has several tracks and
 * is not a mosaic, it assigns one FeedZone per track, wires each button, and restores the last
 * chosen track from PlayerPrefs. Choosing a feed resets every zone, applies the track to the
 * player, saves it, and marks that zone as selected.
 */
using TaldeVik.Environment;
using Newtonsoft.Json;
using RenderHeads.Media.AVProVideo;
using System;
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;
using LorraRex;

public class AudioSwitchController : MonoBehaviour
{
    [InjectOptional]
    private MediaPlayer mediaPlayer;

    [SerializeField]
    private GameObject audioSwitchUIContainer;
    
    [SerializeField]
    private GameObject infoUIHolder;

    [SerializeField]
    private FeedZone[] feeds;

    [Inject]
    private EnvironmentProvider environmentProvider;

    /// <summary>
    /// PlayerPrefs key under which the chosen track index persists between videos and sessions.
    /// </summary>
    private string selectedTrackId = "SELECTED_TRACK_ID";

    private bool isMosaic;

    private IDisposable feedDisposer;

    private UnityEngine.Events.UnityAction[] feedActions;

    private void Awake()
    {
        audioSwitchUIContainer.SetActive(false);
        isMosaic = false;

        // Without an environment provider, isMosaic stays false and only media player events drive
        // the picker.
        if (this.environmentProvider == null) return;

        this.environmentProvider.CurrentContentVideo
            .TakeUntilDestroy(this)
            .Where(povs => povs != null)
            .Do(povs =>
            {
                // Case-sensitive substring test; SwitchAudio reads this flag on the next
                // FirstFrameReady to suppress the picker for mosaic videos.
                this.isMosaic = povs.VideoId.Contains("Mosaic");
            })
            .Subscribe(_ => AudioFeedUISetUp(false));
    }

    private void OnEnable()
    {
        if (this.mediaPlayer == null) return;
        // Paired with RemoveListener in OnDisable so re-enabling never registers the handler
        // twice.
        this.mediaPlayer.Events.AddListener(HandleMoviePlayerEvents);
    }

    private void OnDisable()
    {
        if (this.mediaPlayer == null) return;
        this.mediaPlayer.Events.RemoveListener(HandleMoviePlayerEvents);
    }

    private void HandleMoviePlayerEvents(MediaPlayer player, MediaPlayerEvent.EventType eventType, ErrorCode errorCode)
    {

        switch (eventType)
        {
            // Track info is only read once the first frame is ready, so the picker is hidden first
            // and then rebuilt from the new track count.
            case MediaPlayerEvent.EventType.FirstFrameReady:
                AudioFeedUISetUp(false);
                SwitchAudio();
                break;
            case MediaPlayerEvent.EventType.Closing:
                AudioFeedUISetUp(false);
                break;

        }
    }

    /// <summary>
    /// Reached only from a media player event, so mediaPlayer is non-null here.
    /// </summary>
    private void SwitchAudio()
    {
        var audioTrackCount = this.mediaPlayer.Info.GetAudioTrackCount();
        var feedCount = feeds.Length;

        audioSwitchUIContainer.SetActive(false);

        if (audioTrackCount > 1 && !isMosaic)
        {
            ClearFeeds();

            // Bounded by both counts: with 3 tracks and 2 feeds, only feeds 0 and 1 are set up and
            // track 2 has no button.
            for (int i = 0; i < audioTrackCount && i < feedCount; i++)
            {
                FeedZone feed = feeds[i];
                feed.gameObject.SetActive(true);
                feed.FeedID = i;
                if (feedActions == null) feedActions = new UnityEngine.Events.UnityAction[feedCount];
                // Removes the listener added by an earlier video before adding a new one, so
                // repeated FirstFrameReady events never stack click handlers.
                if (feedActions[i] != null) feed.FeedButton.onClick.RemoveListener(feedActions[i]);
                feedActions[i] = () =>
                {
                    // `feed` is declared inside the loop, so each closure keeps its own zone
                    // rather than the last one.
                    this.FeedEventHandler(feed);
                };
                feed.FeedButton.onClick.AddListener(feedActions[i]);

                var feedTitle = LocManager.LocalizeString("INFO_TAB_AUDIO_TRACK_" + i);
                // A blank localization falls back to a numbered title, e.g. index 1 gives "Audio
                // Feed 1".
                feedTitle = !string.IsNullOrWhiteSpace(feedTitle) ? feedTitle : "Audio Feed " + i;
                feed.SetFeedTitle(feedTitle);
            }

            var trackId = 0;
            if (PlayerPrefs.HasKey(selectedTrackId))
            {
                trackId = PlayerPrefs.GetInt(selectedTrackId);
                // A saved index from a video with more tracks is reset: a saved 3 with 2 tracks
                // becomes 0.
                if(trackId >= audioTrackCount)
                {
                    trackId = 0;
                }
            }

            FeedEventHandler(Array.Find(feeds, obj => obj.FeedID == trackId));
            AudioFeedUISetUp(true);
        }
        else
        {
            AudioFeedUISetUp(false);
        }
    }

    private void AudioFeedUISetUp(bool isAudioFeedAvailable)
    {
        audioSwitchUIContainer.SetActive(isAudioFeedAvailable);
    }

    private void FeedEventHandler(FeedZone feed)
    {
        // Resets every zone first so that only the clicked or restored feed ends up in the
        // selected look.
        ResetFeeds();
        SaveAndSetAudioTrack(feed.FeedID);
        feed.SetAudioFeed(false);
    }

    private void SaveAndSetAudioTrack(int id)
    {
        if (this.mediaPlayer != null)
        {
            this.mediaPlayer.Control?.SetAudioTrack(id);
        }
        // The choice is saved even when no player or control exists, so it still applies to the
        // next video.
        PlayerPrefs.SetInt(selectedTrackId, id);
    }

    private void ResetFeeds()
    {
        foreach (FeedZone feed in feeds)
        {
            feed.Reset();
        }
    }

    private void ClearFeeds()
    {
        foreach (FeedZone feed in feeds)
        {
            // Hides all zones so that zones beyond the current track count stay hidden after the
            // loop.
            feed.gameObject.SetActive(false);
        }
    }

    private void OnDestroy()
    {
        if (this.feedDisposer == null) return;
        this.feedDisposer.Dispose();
    }
}

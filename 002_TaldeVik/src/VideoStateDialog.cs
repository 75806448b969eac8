/*
 * Shows a single status dialog over video playback for network, game-end and playback problems.
 * Handlers for reachability, player state, player errors, stadium view changes and a PubNub game
 * channel only set flags. A per-frame coroutine then picks one message from those flags by fixed
 * priority. A second coroutine times unbroken buffering and raises the max-buffering flag after 15
 * seconds. Awake subscribes to static and player events and OnDestroy removes them; the
 * game-channel subscription goes through GameDataManager only when a PubNubManager instance
 * exists.
 */
using TaldeVik;
using TaldeVik.MediaPlayer;
using UnityEngine;
using UnityEngine.UI;

public class VideoStateDialog : Coroutiner
{
    /// <summary>
    /// Seconds of unbroken buffering, measured in unscaled time, before the buffering message
    /// appears.
    /// </summary>
    private const float MaxBufferingTime = 15f;

    [SerializeField]
    private bool is360Video;

    [SerializeField]
    private MoviePlayer moviePlayer;

    [SerializeField]
    private CanvasGroup dialogCanvas;

    [SerializeField]
    private Text titleTextBox;

    [SerializeField]
    private Text descTextBox;

    [SerializeField]
    private GameObject dismissObject;

    [SerializeField]
    private VRButton dismissButton;

    [SerializeField]
    private Messages messages;

    private bool gameIsFinished;
    private bool noConnection;
    private bool wifiInaccessible;
    private bool videoError;
    private bool videoMaxBuffering;
    /// <summary>
    /// Keeps the dismissable wifi dialog from being re-shown every frame; it is cleared on dismiss
    /// and whenever the connection is lost.
    /// </summary>
    private bool wifiInaccessibleDialogShown;
    private bool inReplaySuite;

    private float bufferingTime;
    private MediaPlayerBase.PlayerState playerState;

    void Awake()
    {
        noConnection = false;
        wifiInaccessible = false;
        videoError = false;
        videoMaxBuffering = false;

        ReachabilityChecker.onReachabilityChanged += HandleReachabilityChanged;
        moviePlayer.onStateChanged += HandleStateChanged;
        moviePlayer.onError += ShowVideoError;
        POVManager.changedStadiumView += HandleChangedStadiumView;
        StartPersistentCoroutine(TrackBufferingCoroutine());
        StartPersistentCoroutine(ManageDialogsCoroutine());

        // Starting on mobile data marks wifi as inaccessible before any reachability event
        // arrives.
        if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
        {
            wifiInaccessible = true;
        }
    }

    void Start()
    {
        InitPubnubGameSubscription();
    }

    void InitPubnubGameSubscription()
    {
        if (PubNubManager.Instance != null)
        {
			// The channel subscription waits for the game database, because the channel name comes
			// from it.
			GameDataManager.instance.Subscribe("game", SubscribeToGameChannel);
        }
    }

	void SubscribeToGameChannel(SolveTor.Database database)
	{
		SolveTor.GameDatabase gameDatabase = (SolveTor.GameDatabase)database;
		// The channel argument is dropped; GameIsFinished looks only at the response and its type.
		PubNubManager.Instance.Subscribe(gameDatabase.baseGameData.subscribeChannel, (response, type, channel) => { GameIsFinished(response, type); }, false);
	}

	void OnDestroy()
	{
        if (PubNubManager.Instance != null && GameDataManager.instance != null)
        {
			GameDataManager.instance.Unsubscribe("game", SubscribeToGameChannel);
        }

        ReachabilityChecker.onReachabilityChanged -= HandleReachabilityChanged;
        moviePlayer.onStateChanged -= HandleStateChanged;
        moviePlayer.onError -= ShowVideoError;
        POVManager.changedStadiumView -= HandleChangedStadiumView;
    }

    void GameIsFinished(string response, string type)
    {
        // For a "game_end" message the quotes are stripped and the rest is parsed as a bool, so
        // "\"true\"" sets the flag; an unparsable value sets it to false, because TryParse writes
        // false on failure.
        if (type == "game_end")
        {
            response = response.Replace("\"", string.Empty);
            bool.TryParse(response, out gameIsFinished);
        }
    }

    System.Collections.IEnumerator ManageDialogsCoroutine()
    {
        while (true)
        {
            // In a 360 video only playback errors and buffering are shown; the network and
            // game-end flags are ignored.
            if (is360Video)
            {
                if (videoError)
                {
                    ShowDialog(messages.videoError);
                }
                else if (videoMaxBuffering)
                {
                    ShowDialog(messages.videoMaxBuffering);
                }
                else
                {
                    HideDialog();
                }
            }
            else if (inReplaySuite)
            {
                HideDialog();
            }
            else if (gameIsFinished)
            {
                ShowDialog(messages.gameIsFinished);
            }
            else if (noConnection)
            {
                ShowDialog(messages.noConnection);
            }
            else if (wifiInaccessible)
            {
                if (!wifiInaccessibleDialogShown && !DataEventsManager.instance.IsLocalFileMode())
                {
                    ShowDismissableDialog(messages.wifiUnavailable, () =>
                    {
                        // Dismissing clears both flags, so on the next frame the chain falls
                        // through to the video checks or to hiding.
                        wifiInaccessible = false;
                        wifiInaccessibleDialogShown = false;
                    });
                    wifiInaccessibleDialogShown = true;
                }
            }
            else if (videoError)
            {
                ShowDialog(messages.videoError);
            }
            else if (videoMaxBuffering)
            {
                ShowDialog(messages.videoMaxBuffering);
            }
            else
            {
                HideDialog();
            }

            yield return null;
        }
    }

    void HandleReachabilityChanged(NetworkReachability reachability)
    {
        // Losing the connection also sets wifiInaccessible and resets the shown flag, so if the
        // connection comes back over mobile data the wifi warning appears again.
        switch (reachability)
        {
            case NetworkReachability.NotReachable:
            {
                noConnection = true;
                wifiInaccessibleDialogShown = false;
                wifiInaccessible = true;
                break;
            }
            case NetworkReachability.ReachableViaCarrierDataNetwork:
            {
                noConnection = false;
                wifiInaccessible = true;
                break;
            }
            case NetworkReachability.ReachableViaLocalAreaNetwork:
            {
                noConnection = false;
                wifiInaccessible = false;
                break;
            }
        }
    }

    /// <summary>
    /// Recoverable errors are ignored; an unrecoverable one sets a flag that only a stadium view
    /// change clears.
    /// </summary>
    void ShowVideoError(bool recoverable, string message)
    {
        if (!recoverable)
        {
            videoError = true;
        }
    }

    void HideVideoError()
    {
        videoError = false;
        videoMaxBuffering = false;
        bufferingTime = 0;
    }

    private void HandleChangedStadiumView(SolveTor.GamePOV pov)
    {
        HideVideoError();
        inReplaySuite = pov.isReplays;
    }

    private void HandleStateChanged(MediaPlayerBase.PlayerState playerState)
    {
        this.playerState = playerState;
    }

    System.Collections.IEnumerator TrackBufferingCoroutine()
    {
        while (true)
        {
            // Any non-buffering state resets the timer, so only an unbroken stretch counts; for
            // example, 10 s of buffering, one playing frame, then 10 s more never reaches 15.
            if (playerState == MediaPlayerBase.PlayerState.Buffering)
            {
                bufferingTime += Time.unscaledDeltaTime;
            }
            else
            {
                bufferingTime = 0;
                videoMaxBuffering = false;
            }

            videoMaxBuffering = bufferingTime > MaxBufferingTime;

            yield return null;
        }
    }

    void SetMessage(Message message)
    {
        titleTextBox.text = message.title;
        descTextBox.text = message.description;
    }

    /// <summary>
    /// ShowDialog hides the dismiss object, so it is switched back on afterwards and its button
    /// re-initialised with the new callback.
    /// </summary>
    void ShowDismissableDialog(Message message, System.Action dismissCallback)
    {
        ShowDialog(message);
        dismissObject.SetActive(true);
        dismissButton.Init(dismissCallback);
    }

    void ShowDialog(Message message)
    {
        SetMessage(message);
        dismissObject.SetActive(false);
        // Visibility is set only through the CanvasGroup alpha; the dialog objects themselves stay
        // active.
        dialogCanvas.alpha = 1;
    }

    void HideDialog()
    {
        dialogCanvas.alpha = 0;
        dismissObject.SetActive(false);
    }

    [System.Serializable]
    class Message
    {
        public string title;
        public string description;
    }

    /// <summary>
    /// Filled in the Inspector with one title and description per condition.
    /// </summary>
    [System.Serializable]
    class Messages
    {
        public Message gameIsFinished;
        public Message noConnection;
        public Message wifiUnavailable;
        public Message videoError;
        public Message videoMaxBuffering;
    }
}

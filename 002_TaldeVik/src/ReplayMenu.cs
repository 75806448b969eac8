/*
 * Runs the replay browser: it starts in a loading state, subscribes to the "replayCategories"
 * address, and on the first database load shows the UI, subscribes to each category's PubNub
 * channel and data address, and rebuilds the category list on every load. In main-menu mode,
 * loading the main-menu database triggers a replay data load from its URL; otherwise the stadium
 * player and screen darkener are fetched for EndVideo. Playback uses replayMoviePlayer, with the
 * loading object toggled by the prepare callback and by buffering events. Every data subscription
 * is recorded so OnDestroy can remove it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ReplayMenu : Coroutiner, BufferingManager.IBufferingListener {

    [SerializeField]
    GameObject loadingRoot = null;

    [SerializeField]
    GameObject uiRoot = null;

    [SerializeField]
    GameObject screenRoot = null;

    [SerializeField]
    Animator replayUIAnimator = null;

    /// <summary>
    /// Chooses between the main-menu data path and the stadium path in Start and OnDestroy.
    /// </summary>
    [SerializeField]
    bool mainMenuMode = false;

    [Header("Categories")]
    [SerializeField]
    VirtualizedReplayCategories virtualizedReplayCategories = null;

    [SerializeField]
    [Header("Selections")]
    VirtualizedListReplay virtualizedListReplay = null;

    [SerializeField]
    [Header("Movie Player")]
    MoviePlayer replayMoviePlayer;
    /// <summary>
    /// Not serialized; set in Start only outside main-menu mode, as is screenDarkener.
    /// </summary>
    MoviePlayer stadiumMoviePlayer;

    DarkenerEffect cameraDarkener;
    DarkenerEffect screenDarkener;

    int currentCategoryIndex;
    SolveTor.ReplayDatabase database;

    int showCategoriesHash = Animator.StringToHash("ShowCategories");
    bool inCategoriesMode;
    bool isInitialized;
    int showPOVPinsAnimatorHash = Animator.StringToHash("Show");
    List<GameObject> povInstances = new List<GameObject>();
    /// <summary>
    /// Holds every address subscribed with HandleReplayDatabaseLoaded so that OnDestroy can
    /// unsubscribe each one.
    /// </summary>
    List<string> subscribedAddresses = new List<string>();

    void Awake() {
        screenRoot.SetActive(false);
        uiRoot.SetActive(false);
        loadingRoot.SetActive(true);
        POVManager.changedStadiumView += HandleChangedStadiumView;

        // Registered only if the buffering manager already exists; OnDestroy makes the same check
        // before unregistering.
        if(BufferingManager.Instance != null) {
            BufferingManager.Instance.RegisterBufferingListener(this, replayMoviePlayer);
        }
    }
    
    void Start() {
        ReplayDataManager.instance.Subscribe("replayCategories", HandleReplayDatabaseLoaded);
        subscribedAddresses.Add("replayCategories");

        DarkenerEffect.TryGetDarkener("camera", out cameraDarkener);

        if (mainMenuMode) {
            MainMenuDataManager.instance.Subscribe(string.Empty, HandleMainMenuDatabaseLoaded);
        } else {
            stadiumMoviePlayer = POVManager.Instance.GetStadiumMoviePlayer();
            DarkenerEffect.TryGetDarkener("screen", out screenDarkener);
        }
    }

    void SubscribeToReplayChannels(SolveTor.ReplayDatabase database) {
        for (int i = 0; i < database.replayCategories.Count; i++) {
            SolveTor.ReplayCategory replayCategory = database.replayCategories[i];
            Action<string, string, string> replayChannelCallback = (replayUrl, messageType, channel) => {
                // The menu may already be destroyed when a message arrives.
                if (this == null) {
                    return;
                }
                // Surrounding quotes are trimmed before joining, so a message "\"replays/a.json\""
                // becomes ServerURL + "/replays/a.json".
                replayUrl = WebRequestManager.Instance.ServerURL + "/" + replayUrl.Trim('"');
                // The list for the channel is refreshed whether or not the load succeeded.
                ReplayDataManager.instance.LoadInitialData(replayUrl, (success) => RefreshReplay(channel), DataEventsManager.DataSourceMode.webCalls, true);
            };
            PubNubManager.Instance.Subscribe(replayCategory.subscribeChannel, replayChannelCallback);
        }
    }

    void RefreshReplay(string replayChannel) {
        // Same destroyed-object check as the channel callback, since this runs when the
        // asynchronous load completes.
        if (this == null) {
            return;
        }
        virtualizedListReplay.RefreshReplay(replayChannel, database);
    }

    /// <summary>
    /// All subscriptions happen in the first step; the coroutine then yields once and ends.
    /// </summary>
    IEnumerator SubscribeToDatabases(SolveTor.ReplayDatabase database) {
        foreach (var replayCategory in database.replayCategories.GetAllElements()) {
            ReplayDataManager.instance.Subscribe(replayCategory.address, HandleReplayDatabaseLoaded);
            subscribedAddresses.Add(replayCategory.address);
        }
        yield return null;
    }

    void OnDestroy() {
        POVManager.changedStadiumView -= HandleChangedStadiumView;

        foreach (var address in subscribedAddresses) {
            ReplayDataManager.instance.Unsubscribe(address, HandleReplayDatabaseLoaded);
        }

        if (mainMenuMode) {
            MainMenuDataManager.instance.Unsubscribe(string.Empty, HandleMainMenuDatabaseLoaded);
        }

        if(BufferingManager.Instance != null) {
            BufferingManager.Instance.UnregisterBufferingListener(this, replayMoviePlayer);
        }
    }

    void HandleChangedStadiumView(SolveTor.GamePOV newPOV) {
        replayMoviePlayer.EndVideo();
    }

    /// <summary>
    /// One handler serves "replayCategories" and every category address, so the last database
    /// loaded replaces the stored one. A database that is not a ReplayDatabase makes the cast
    /// throw.
    /// </summary>
    void HandleReplayDatabaseLoaded(SolveTor.Database database) {
        this.database = (SolveTor.ReplayDatabase)database;
        // One-time setup guarded by isInitialized, so channels and addresses are subscribed only
        // once.
        if (!isInitialized) {
            SubscribeToReplayChannels(this.database);
            uiRoot.SetActive(true);
            loadingRoot.SetActive(false);
            isInitialized = true;
            StartCoroutine(SubscribeToDatabases(this.database));
        }
        virtualizedReplayCategories.Create(this.database);
    }

    void HandleMainMenuDatabaseLoaded(SolveTor.Database database) {
        SolveTor.MainMenuDatabase mainMenuDatabase = (SolveTor.MainMenuDatabase)database;
        // The completion callback is empty; nothing in this class acts on its result.
        DataEventsManager.instance.LoadReplayData(mainMenuDatabase.replaysURL, databaseLoaded => { }, true);
    }

    void DestroyPOVPins() {
        foreach (var povInstance in povInstances) {
            Destroy(povInstance);
        }
        // Clearing drops references to the destroyed instances.
        povInstances.Clear();
    }

    public IEnumerator PlayVideoCoroutine(SolveTor.VideoData videoParams) {
        screenRoot.SetActive(true);
        loadingRoot.SetActive(true);
        // The current video is ended before the screen waits a frame and starts the new one.
        replayMoviePlayer.EndVideo();

        yield return null;

        bool isWaitingForPrepare = true;
        Action<bool> preparedCallback = (success) => 
        {
            isWaitingForPrepare = false;
        };

        replayMoviePlayer.PlayVideo(videoParams, screenRoot, null, preparedCallback);
        // Waits for the prepare callback whatever its success value; the loading object stays on
        // until it fires.
        while (isWaitingForPrepare) {
            yield return null;
        }
        loadingRoot.SetActive(false);
    }

    public void EndVideo() {
        // Acts only when a stadium player exists and is playing, then calls Fade(true) on the
        // screen darkener.
        if (stadiumMoviePlayer != null && stadiumMoviePlayer.mediaPlayer != null && stadiumMoviePlayer.mediaPlayer.IsPlaying()) {
            stadiumMoviePlayer.EndVideo();
            screenDarkener.Fade(true);
        }
    }

    void HandleVideoStateChanged(ExoPlaybackState state, bool playWhenReady) {
        // Only the Ready state hides the loading object; every other state shows it.
        if (state == ExoPlaybackState.Ready) {
            loadingRoot.SetActive(false);
        } else {
            loadingRoot.SetActive(true);
        }
    }

    public void HandleStartBuffering() {
        loadingRoot.SetActive(true);
    }

    public void HandleEndBuffering() {
        loadingRoot.SetActive(false);
    }
}

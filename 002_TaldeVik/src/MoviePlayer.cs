/*
 * Plays one video, or an ordered list of fallback videos, on a target renderer through a
 * MediaPlayerBase created in Awake; the stub player is chosen when a debug flag asks for local
 * images only. PlayVideo stores the list and index, and PlayVideoInternal scales the texture, then
 * either refreshes account tokens or goes straight to Prepare. The prepare callback seeks, sets
 * looping, starts playback and reports success once. In networked sessions a shared room property
 * holds the start time, so late joiners seek to the same position. A per-frame coroutine restarts
 * or ends finished videos, and HandleOnError moves to the next list entry or reports failure
 * through the prepared callback.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Globalization;

using ExitGames.Client.Photon;
using TaldeVik;
using TaldeVik.MediaPlayer;

using SolveTor;
using TaldeVik.Security;

public class MoviePlayer : Coroutiner
{
	public event Action<MediaPlayerBase.PlayerState> onStateChanged;
    public event Action<bool, String> onError;
	public MediaPlayerBase mediaPlayer { get; private set; }

	const int CALIBRATED_SCREEN_WIDTH = 2560;
	const int CALIBRATED_SCREEN_HEIGHT = 1440;

    [SerializeField] bool synchronizedOverNetwork;
    [SerializeField] int networkSyncID;
    [SerializeField] private bool continueFromLastPosition;

    [SerializeField] private AudioSource[] movieAudioSources;

    [SerializeField] private bool enableEventUpdates = false;

	[SerializeField] private bool isLooping = true;

	/// <summary>
	/// Milliseconds to seek to when the next prepare completes. It is the network elapsed time for
	/// late joiners, the last position when continueFromLastPosition is set, or 0 after a loop
	/// restart.
	/// </summary>
	private long nextPlaybackPosition = 0;
	/// <summary>
	/// True only from the end of the Prepare callback until EndVideo. It gates the loop coroutine
	/// and decides whether an error wraps around to another list entry.
	/// </summary>
	private bool videoPrepared = false;
	private string startTimeKey;
	private VideoData[] videoParamsList;
	private int currentVideoIndex = 0;

	private GameObject targetObject;
	/// <summary>
	/// Invoked at most once and then cleared. It is kept across fallback attempts so the caller
	/// learns the final outcome of the whole list.
	/// </summary>
	private Action<bool> preparedCallback;

    public int VideoFrameRate { get { return videoFrameRate;} set { videoFrameRate = value;}} //How often to send frame rate as events
    [SerializeField]
    [HideInInspector]
    private int videoFrameRate;
    public float VideoPlaybackRate { get { return videoPlaybackRate;} set { videoPlaybackRate = value;}} //0.5f for slow mo
    [SerializeField]
    [HideInInspector]
    private float videoPlaybackRate;

		void Awake()
	{
        // The loop coroutine polls once per frame, so this rate also sets how quickly a finished
        // video is noticed.
        Application.targetFrameRate = 60;
        // The key includes networkSyncID so several synced players in one room keep separate start
        // times, for example "PLAYBACK_TIME_KEY3" for ID 3.
        startTimeKey = "PLAYBACK_TIME_KEY" + networkSyncID;

        if (DebugCommandManager.Instance != null && DebugCommandManager.Instance.debugCommands.localImageOnly)
        {
            mediaPlayer = gameObject.AddComponent<StubPlayer>();
        }
        else
        {
            mediaPlayer = gameObject.AddComponent<AndroidExoPlayer>();
        }
       
        mediaPlayer.Init();
        mediaPlayer.onStateChanged += HandleStateChanged;
        mediaPlayer.onError += HandleOnError;
        // The end-of-video watcher starts here and keeps polling from this point on.
        StartPersistentCoroutine(LoopVideoCoroutine());
	}

	void OnDestroy()
	{
		// EndVideo runs before unsubscribing so the Ended state raised by Stop still reaches
		// HandleStateChanged and outside listeners.
		EndVideo();
        mediaPlayer.onStateChanged -= HandleStateChanged;
        mediaPlayer.onError -= HandleOnError;
    }

	public void PlayVideo(VideoData[] videoParamsList, GameObject targetObject, WWW textureWWW, Action<bool> preparedCallback = null)
	{
		this.videoParamsList = videoParamsList;
		currentVideoIndex = 0;

		VideoData videoParams = null;
		// A null or empty list passes null on, and PlayVideoInternal then reports "No Video Data
		// Provided" through HandleOnError.
		if (videoParamsList != null && videoParamsList.Length > 0)
		{
			videoParams = videoParamsList[currentVideoIndex];
		}

		PlayVideoInternal(videoParams, targetObject, textureWWW, preparedCallback);
	}

    public void PlayVideo(VideoData videoParams, GameObject targetObject, WWW textureWWW, Action<bool> preparedCallback = null)
    {
		// A single video is wrapped in a one-element array so the fallback logic in HandleOnError
		// treats it as a list of length 1.
		this.videoParamsList = new VideoData[] { videoParams };
		currentVideoIndex = 0;

		PlayVideoInternal(videoParamsList[currentVideoIndex], targetObject, textureWWW, preparedCallback);
    }

    private void PlayVideoInternal(VideoData videoParams, GameObject targetObject, WWW textureWWW, Action<bool> preparedCallback = null)
    {
        // Target and callback are stored before the null check so the error path can still use
        // them.
        this.targetObject = targetObject;
        this.preparedCallback = preparedCallback;

        if (videoParams == null)
        {
            HandleOnError("No Video Data Provided");
            return;
        }

        // Texture scaling is skipped on device models containing "SM-N91", which leaves the
        // material's scale and offset as they were.
        bool SM_N91 = SystemInfo.deviceModel.Contains("SM-N91");
        if (! SM_N91)
            {
                SetTextureScale(targetObject.GetComponent<Renderer>(), videoParams);
            }

        mediaPlayer.SetTarget(targetObject);



        if (textureWWW != null)
        {
            mediaPlayer.SetInitialTexture(textureWWW);
        } 

        // A refresh happens only when an auth manager exists, auth isn't bypassed, and the needed
        // token is missing or near expiry. Otherwise the currently stored tokens are used.
        if (AuthManager.Instance != null && !AuthManager.Instance.BypassAuth() && TokenRefreshRequired(videoParams))
        {
            RefreshTokensAndPrepare(videoParams);
        } else
        {
            Prepare(videoParams);
        }
    }

    /// <summary>
    /// Only the two recognised token types can require a refresh. Any other tokenType, including
    /// null, returns false.
    /// </summary>
    bool TokenRefreshRequired(VideoData videoParams)
    {
        bool refreshRequired = false;
        AccountTokens tokens = GetAccountTokens();

        if (videoParams.tokenType == "akamai")
        {
            if (tokens == null || tokens.akamai == null)
            {
                refreshRequired = true;
            }
            else
            {
                refreshRequired = TimestampIsExpired(tokens.akamai.expiresAt);
            }
        } else if (videoParams.tokenType == "zentatia_epg")
        {
            if (tokens == null || tokens.zentatia_epg == null)
            {
                refreshRequired = true;
            } else
            {
                refreshRequired = TimestampIsExpired(tokens.zentatia_epg.expiresAt);
            }
        }
        return refreshRequired;
    }

    bool TimestampIsExpired(String expiryTimeString)
    {
		// Tokens count as expired 120 s early. For example, with an expiry of 10:01:00 and the
		// time now 09:59:30, the threshold is 10:01:30, which is later than the expiry, so a
		// refresh is needed.
		var refreshWaitTime = new System.TimeSpan(0, 0, 120); // seconds
		var thresholdDateTime = DateTime.Now.Add(refreshWaitTime);
		var expiryDateTime = DateTime.Parse(expiryTimeString);

        return thresholdDateTime > expiryDateTime;
    }

    void RefreshTokensAndPrepare(VideoData videoParams)
    {
        WebRequestManager.Instance.RequestAccountTokens((tokensLoaded, json, error) =>
        {
            if (tokensLoaded)
            {
                GameDatabase database = (GameDatabase)GameDataManager.instance.database;

                // Storing the parsed tokens in the database lets GetAccountTokens inside Prepare
                // pick them up.
                database.accountTokens = JsonUtility.FromJson<AccountTokens>(json);

                Prepare(videoParams);
            } else
            {
                // A failed refresh goes through the same error path as playback errors, so the
                // next list entry may be tried.
                HandleOnError(error);
            }

            return;
        });
    }

    private void Prepare(VideoData videoParams)
    {
        AccountTokens tokens = GetAccountTokens();

        mediaPlayer.Prepare(movieAudioSources, videoParams, tokens, () =>
        {
            // Synchronization
            if (NetworkedSceneManager.instance != null && !NetworkedSceneManager.instance.IsSinglePlayer() && synchronizedOverNetwork)
            {
                // If the key already exists, another client has set the start time, and this one
                // seeks to the time elapsed since then. Otherwise this client writes its own start
                // time.
                if (NetworkUtils.room.customProperties.ContainsKey(startTimeKey))
                {
                    // Room exists but we're late to the party. Take earliest start time
                    nextPlaybackPosition = GetCurrentVideoTime();
                }
                else
                {
                    SetStartTime();
                }
            }

            //If this is a live stream, set looping to false
            if (videoParams.isLive)
            {
                mediaPlayer.SetLooping(false);
            }
            else
            {
                mediaPlayer.SeekTo(nextPlaybackPosition);
                mediaPlayer.SetLooping(isLooping);
            }

            mediaPlayer.Play();
            string videoId = videoParamsList[currentVideoIndex].id;
            if (string.IsNullOrEmpty(videoId)) 
                videoId = string.Empty;            
            DeviceAnalytics.Instance.LogEvent_VODPlayed(videoId);

            // The video is marked ready before the callback runs, so errors raised from then on
            // are handled as playback errors and not as prepare failures.
            videoPrepared = true;
            
            if (preparedCallback != null)
            {
                preparedCallback(true);
                preparedCallback = null;
            }
        });
	}

	void SetTextureScale(Renderer renderer, VideoData videoData)
	{
        // With scaling enabled, a 1920x1080 video gives 1920/2560 = 0.75 and 1080/1440 = 0.75.
        // Otherwise both scales are 1.
        float xScale = (mediaPlayer.scaleTexture) ? (float)videoData.width / CALIBRATED_SCREEN_WIDTH : 1f;
        float yScale = (mediaPlayer.scaleTexture) ? (float)videoData.height / CALIBRATED_SCREEN_HEIGHT : 1f;

        yScale = (mediaPlayer.flipY) ? -yScale : yScale;

		renderer.material.mainTextureScale = new Vector2(xScale, yScale);

        // A negative Y scale samples the texture upside down. The offset of 1 shifts it back into
        // the 0 to 1 range.
        if (mediaPlayer.flipY)
        {
            renderer.material.mainTextureOffset = new Vector2(0f, 1f);
        }
    }

    void SetStartTime()
    {
        string timeString = "PLAYBACK_TIME_KEY" + networkSyncID;

        ExitGames.Client.Photon.Hashtable table = new ExitGames.Client.Photon.Hashtable();
        // The time is written with the invariant culture so GetCurrentVideoTime parses it the same
        // way on every client.
        table.Add(timeString, PhotonNetwork.time.ToString(CultureInfo.InvariantCulture));

        NetworkUtils.room.SetCustomProperties(table);
    }

    long GetCurrentVideoTime()
    {
        // Elapsed network seconds are converted to ms. For example, a current time of 1005.25 and
        // a start of 1000.0 give 5250.
        double propertyStartTime = double.Parse(NetworkUtils.room.customProperties[startTimeKey].ToString(), CultureInfo.InvariantCulture);
        return (long)((PhotonNetwork.time - propertyStartTime) * 1000);
    }

	IEnumerator LoopVideoCoroutine()
	{
		while (true)
		{
			if (videoPrepared && mediaPlayer.GetState() == MediaPlayerBase.PlayerState.Ended)
			{
				if (isLooping && !GetVideoData().isLive)
				{
                    // Only the master client rewrites the shared start time on a loop, so the room
                    // holds one value. Other clients simply seek to 0.
                    if (PhotonNetwork.isMasterClient)
                    {
                        SetStartTime();
                    }

					nextPlaybackPosition = 0;
					mediaPlayer.SeekTo(nextPlaybackPosition);
					mediaPlayer.Play();
				}
				else
				{
					EndVideo();
				}
			}
			yield return null;
		}
	}

	public void SeekBy(long ms)
	{
        // Live streams rewind by ms. Other videos seek relative to the current position, so 30000
        // at 95000 seeks to 125000, and negative values seek backward.
        if (GetVideoData().isLive)
        {
            mediaPlayer.Rewind(ms);
        }
        else
        {
            var currentTime = mediaPlayer.GetCurrentPosition();
            var seekToTimeMs = currentTime + ms;
            SeekTo(seekToTimeMs);
        }
	}

    public void SeekTo(long seekToTimeMs)
    {
        mediaPlayer.SeekTo(seekToTimeMs);
    }

	public void EndVideo()
	{
        if (mediaPlayer == null)
        {
            return;
        }

		if (mediaPlayer != null)
		{
            // The position is captured before Stop so a later prepare can continue from it.
            if (continueFromLastPosition)
            {
                nextPlaybackPosition = mediaPlayer.GetCurrentPosition();
            }

            // The stop analytics event is logged only while the player reports playing, with the
            // position in seconds, for example 42500 ms becoming 42.5.
            if (mediaPlayer.IsPlaying() == true)
            {
                string video_id = videoParamsList[currentVideoIndex].id;
                if (string.IsNullOrEmpty(video_id))
                    video_id = string.Empty;
                double played_seconds = mediaPlayer.GetCurrentPosition() / 1000.0;
                DeviceAnalytics.Instance.LogEvent_VODStopped(video_id, played_seconds);
            }

            mediaPlayer.Stop();
		}

		videoPrepared = false;
		preparedCallback = null;

        // Event processing is stopped here as well, because state-change handling only stops it on
        // a state change.
        if (enableEventUpdates)
        {
            DataEventsManager.instance.StopProcessingEvents();
        }
	}

    public void Resume()
    {
        mediaPlayer.Play();
    }

    public void Pause()
    {
        mediaPlayer.Pause();
    }

    /// <summary>
    /// True while the player is Preparing, Buffering, Playing or Paused.
    /// </summary>
    public bool MediaInProgress()
	{
		MediaPlayerBase.PlayerState playerState = mediaPlayer.GetState();
		return playerState != MediaPlayerBase.PlayerState.Idle &&
			playerState != MediaPlayerBase.PlayerState.Ended;
	}

	public VideoData GetVideoData()
	{
		// Callers need a list already set by PlayVideo.
		return videoParamsList[currentVideoIndex];
	}

	void HandleOnError(string error)
	{
		// The ready flag is captured before EndVideo clears videoPrepared.
		bool videoReady = videoPrepared;

		if (onError != null)
		{
			onError(videoReady, error);
		}

		if (videoPrepared)
		{
			EndVideo();
		}

		// With three entries, a failure at index 0 or 1 before readiness moves on to the next
		// entry. A failure at index 2 is final and calls preparedCallback(false).
		bool allVideosFailed = videoParamsList == null || videoParamsList.Length == 0 || currentVideoIndex == videoParamsList.Length - 1;
		// An error after a video was ready always advances, wrapping around. For example, an error
		// at index 2 of 3 gives (2+1)%3 = 0.
		if (videoReady || !allVideosFailed)
		{
			currentVideoIndex = (currentVideoIndex + 1) % videoParamsList.Length;
			PlayVideoInternal(GetVideoData(), targetObject, null, preparedCallback);
		}
		else if (preparedCallback != null)
		{
			preparedCallback(false);
			preparedCallback = null;
		}
	}

	void HandleStateChanged(MediaPlayerBase.PlayerState playerState)
	{
		if (onStateChanged != null)
		{
			onStateChanged(playerState);
		}

		// With event updates enabled, data events run only while the state is Playing and are
		// stopped on every other state.
		if (enableEventUpdates) 
		{
			if (playerState == MediaPlayerBase.PlayerState.Playing)
			{
				DataEventsManager.instance.StartProcessingEvents();
			}
			else
			{
				DataEventsManager.instance.StopProcessingEvents();
			}
		}


	}

    /// <summary>
    /// Returns null when no game data manager or database exists, which TokenRefreshRequired treats
    /// as needing a refresh.
    /// </summary>
    AccountTokens GetAccountTokens() 
    {
        if (GameDataManager.instance == null || GameDataManager.instance.database == null) 
        {
            return null;
        }

        GameDatabase database = (GameDatabase)GameDataManager.instance.database;
        return database.accountTokens;
    }
}

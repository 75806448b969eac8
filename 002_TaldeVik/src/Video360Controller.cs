/*
 * Plays a 360 video on a mesh through the injected media player and reports its start and end
 * through callbacks given to Launch. Launch stores the callbacks and analytics hooks, runs the
 * start callback, then Play opens the URI with autoplay and subscribes one-shot handlers for
 * metadata ready (shows the back button and records the play), closing (records the end with
 * current playback time) and error (ends). End runs the end callback, closes the video and hides
 * the back button. The back button, an error, or the first finished-playing event from
 * HandleStateChanged can each reach End. The state listener is attached only while the component
 * is enabled.
 */
using System;
using Zenject;
using UnityEngine;
using UniRx;
using UnityEngine.UI;
using RenderHeads.Media.AVProVideo;
using SolveTor;
using TaldeVik.Services.VrInput;

// Video360Controller acts as the mediator for starting, stopping and playing 360 videos.
public class Video360Controller : MonoBehaviour
{
    [SerializeField]
    private GameObject visualRoot;

    [SerializeField]
    private Transform cameraRoot;
    
    /// <summary>
    /// Start hands this player to applyToMesh so its frames are drawn on the screen mesh.
    /// </summary>
    [Inject] private MediaPlayer player;

    [SerializeField]
    private ApplyToMesh applyToMesh;
    
    [Header("Screen Types")]
    [SerializeField] private GameObject screen180;
    [SerializeField] private GameObject screen360;
    
    [SerializeField] private Button backButton;
    [SerializeField] private float uiDistance;
    [SerializeField] private float uiAngleDegrees;
    [Inject]
    MagicWindowSignal magicWindowSignal;
    /// <summary>
    /// True from the end of Play until End, so a finish event arriving for a video that has already
    /// ended does not run End again.
    /// </summary>
    public bool VideoRunning { get; internal set; }

    private Camera camera;
    private Action startCallback, endCallback;
    private VideoData videoData;
    /// <summary>
    /// Last player event seen, kept so a repeated FinishedPlaying event is treated as one finish.
    /// </summary>
    private MediaPlayerEvent.EventType playerState;

    private Action recordPlayAnalytics = null;
    private Action<double> recordEndAnalytics = null;
    /// <summary>
    /// Kept so the next Play can dispose the previous error watcher before adding a new one, and a
    /// stale error handler cannot end a later video.
    /// </summary>
    private IDisposable errorSubscription;


    void Start()
    {
        applyToMesh.Player = player;
        VideoRunning = false;

        GameObject cameraObj = GameObject.FindGameObjectWithTag("MainCamera");
        camera = cameraObj.GetComponent<Camera>();

        // The back button takes the same End path as a finished video, so the end callback always
        // runs.
        backButton.onClick.AddListener(End);

        // The visuals stay hidden until a launcher calls Activate.
        Deactivate();
    }

    private void OnEnable()
    {
        // Paired with the removal in OnDisable so a disabled controller neither reacts to nor
        // keeps a handler on the shared player.
        player.Events.AddListener(HandleStateChanged);
    }

    private void OnDisable()
    {
        player.Events.RemoveListener(HandleStateChanged);
    }

    public void Activate()
    {
        visualRoot.SetActive(true);
    }

    public void Deactivate()
    {
        visualRoot.SetActive(false);
    }

    public void Launch(VideoData videoData, Action startCallback, Action endCallback, Action recordPlayAnalytics = default, Action<double> recordEndAnalytics = default)
    {
        this.videoData = videoData;
        this.startCallback = startCallback;
        this.endCallback = endCallback;
        this.recordPlayAnalytics = recordPlayAnalytics;
        this.recordEndAnalytics = recordEndAnalytics;

        // Callbacks are optional, and a null one is skipped. The start callback runs before the
        // video is opened, so the launcher has moved the camera before the first frame.
        if(startCallback != null)
        {
            startCallback();
        }

        Play();
    }

    public void End()
    {
        if(endCallback != null)
        {
            endCallback();
        }

        // The end callback runs before the video closes. The Closing subscription made in Play
        // reads the playback time when the player signals closing.
        player.CloseVideo();
        backButton.gameObject.SetActive(false);
        VideoRunning = false;
    }

    public Transform GetCameraRoot()
    {
        return cameraRoot;
    }
    private void HandleStateChanged(MediaPlayer arg0, MediaPlayerEvent.EventType eventType, ErrorCode errorCode)
    {
        // For example, if FinishedPlaying arrives twice in a row, the first time playerState
        // differs and finished is true, while the second time playerState is already
        // FinishedPlaying and finished is false.
        bool finished = (eventType == MediaPlayerEvent.EventType.FinishedPlaying &&
                         playerState != MediaPlayerEvent.EventType.FinishedPlaying);

        if (finished && VideoRunning)
        {
            End();
        }

        playerState = eventType;
    }

    private void Play()
    {
        player.OpenVideoFromFile(MediaPlayer.FileLocation.AbsolutePathOrURL, videoData.uri, true);
        // First completes the subscription after one match, and TakeUntilDisable drops it if the
        // component is disabled before that event arrives.
        player.Events.AsObservable().Where(tuple => tuple.Item2 == MediaPlayerEvent.EventType.MetaDataReady)
                                    .First()
                                    .TakeUntilDisable(this)
                                    .Subscribe(tuple =>
                                    {
                                        backButton.gameObject.SetActive(true);

                                        if(recordPlayAnalytics != null)
                                        {
                                            recordPlayAnalytics();
                                        }
                                    });
        player.Events.AsObservable().Where(tuple => tuple.Item2 == MediaPlayerEvent.EventType.Closing)
                                    .First()
                                    .TakeUntilDisable(this)
                                    .Subscribe(tuple =>
                                    {
                                        if(recordEndAnalytics != null)
                                        {
                                            recordEndAnalytics(player.Control.GetCurrentTimeMs());
                                        }
                                    });

        errorSubscription?.Dispose();
        // Only the error watcher is stored, because it may never fire during a normal playback and
        // would otherwise outlive that video.
        errorSubscription = player.Events.AsObservable().Where(tuple => tuple.Item2 == MediaPlayerEvent.EventType.Error)
            .First()
            .TakeUntilDisable(this)
            .Subscribe(tuple =>
            {
                End();
            });

        // This is set right after the open request, before the metadata arrives.
        VideoRunning = true;
    }
}

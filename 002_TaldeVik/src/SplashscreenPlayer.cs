/*
 * Plays the build's splash videos in order, then loads the "Taldevik" scene. Start asks for audio
 * permission in multiplayer builds when it is not yet authorized. When platform tools are enabled,
 * playback waits for an entitlement check, and a failed check shows an error dialog whose
 * Countdown, if present, quits the app. StartSplashScreenPlayer queues every clip and routes clip
 * end, player error and the skip button to TryPlayingNextVideoOrExit. That method plays the next
 * queued clip or loads the scene once the queue is empty.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using ModestTree;
using Oculus.Platform;

[System.Serializable]
public class SplashscreenVideo
{
    public UnityEngine.Video.VideoClip VideoClip;
    public bool canBeSkipped;
}

public class SplashscreenPlayer : MonoBehaviour
{
    [SerializeField] VideoPlayer videoPlayer;

    [SerializeField] Button skipButton;
    [SerializeField] GameObject EntitlementErrorDialog;
    /// <summary>
    /// Overwritten in Awake by the configured list, which may be null; StartSplashScreenPlayer
    /// handles that.
    /// </summary>
    List<SplashscreenVideo> videoClips = new List<SplashscreenVideo>();
    Queue<SplashscreenVideo> videoClipsQueue = new Queue<SplashscreenVideo>();

    private void Awake()
    {
        videoClips = TaldeVik.Configuration.ConfigurationManager.BuildConfiguration.SplashscreenVideos;
        EntitlementErrorDialog.SetActive(false);
    }

    void Start()
    {
        if (TaldeVik.Configuration.ConfigurationManager.BuildConfiguration.Multiplayer
            && AudioPermissionChecker.GetAudioPermissionState() != AudioPermissionChecker.PermissionState.Authorized)
        {
            AudioPermissionChecker.RequestAudioPermission();
        }

        if (TaldeVik.Configuration.ConfigurationManager.BuildConfiguration.OculusPlatformTools)
        {
            Entitlements.IsUserEntitledToApplication().OnComplete(HandleOculusEntitlements);
            Request.RunCallbacks();
        } 
        else
        {
            StartSplashScreenPlayer();
        }
    }

    void VideoPlayerOnErrorReceived(VideoPlayer source, string message)
    {
        Debug.LogError("[VideoPlayer] Error: " + message);
        // An error moves on to the next clip instead of halting, so one broken clip still ends in
        // the scene load.
        TryPlayingNextVideoOrExit(videoPlayer);
    }

    void TryPlayingNextVideoOrExit(VideoPlayer source)
    {
        if (!videoClipsQueue.IsEmpty()) {
            PlayVideo(videoClipsQueue.Dequeue());
        } else {
            GoToMainMenu();    
        }
    }

    void OnDestroy()
    {
        // Detaches the handlers added in StartSplashScreenPlayer, so a destroyed player no longer
        // triggers clip changes or scene loads.
        videoPlayer.errorReceived -= VideoPlayerOnErrorReceived;
        videoPlayer.loopPointReached -= TryPlayingNextVideoOrExit;
    }

    void GoToMainMenu()
    {
        SceneManager.LoadSceneAsync("Taldevik");
    }

    void PlayVideo(SplashscreenVideo splashscreenVideo)
    {
        videoPlayer.clip = splashscreenVideo.VideoClip;
        // A clip with canBeSkipped false both hides and disables the skip button for as long as it
        // plays.
        skipButton.interactable = splashscreenVideo.canBeSkipped;
        skipButton.gameObject.SetActive(splashscreenVideo.canBeSkipped);
        videoPlayer.Play();
    }

    void StartSplashScreenPlayer()
    {
        // A null or empty list loads the scene at once, without subscribing to any player events.
        if (videoClips == null || videoClips.Count < 1)
        {
            GoToMainMenu();
            return;
        }

        foreach (var clip in videoClips)
        {
            videoClipsQueue.Enqueue(clip);
        }


        skipButton.onClick.AddListener(() => { TryPlayingNextVideoOrExit(videoPlayer); });
        videoPlayer.loopPointReached += TryPlayingNextVideoOrExit;
        videoPlayer.errorReceived += VideoPlayerOnErrorReceived;

        // The first clip is taken here. With three clips, two stay queued, the third clip's end
        // empties the queue, and the next end loads the scene.
        PlayVideo(videoClipsQueue.Dequeue());
    }
    void HandleOculusEntitlements(Message message)
    {
        if (message.IsError)
        {
            Debug.Log("Entitlements Failed");
            // The dialog stays up. Without a Countdown component the app is neither quit nor
            // advanced.
            EntitlementErrorDialog.SetActive(true);
            var countdown = EntitlementErrorDialog.GetComponent<Countdown>();
            if(countdown != null)
            {
                countdown.StartCountdown(CloseOVRApp);
            }
        }
        else
        {
            Debug.Log("Entitlements Passed");
            StartSplashScreenPlayer();
        }
    }

    void CloseOVRApp()
    {
        OVRManager.PlatformUIConfirmQuit();
    }
}

/*
 * Plays highlight-center camera angles on one of three screen meshes (flat, 180 or 360) and drives
 * the surrounding UI from reactive streams wired once at injection. Angle changes from the shared
 * highlight-center state wait for the current game and, when the game requires it, for
 * authorization before the angle is opened in the injected media player. A game that needs auth
 * while unauthorized pauses playback and starts the auth view. Media player events toggle the
 * loading icon, hide the screens on close or error, and re-fire completion as a signal, while a
 * separate stream runs a countdown screen for the next queued clip.
 */
using System;
using System.Linq;
using DG.Tweening;
using TaldeVik.Analytics;
using TaldeVik.Core;
using TaldeVik.Data;
using TaldeVik.Environment;
using TaldeVik.HighlightCenter.State;
using TaldeVik.Security;
using TaldeVik.Services.VrInput;
using SolveTor;
using RenderHeads.Media.AVProVideo;
using Sirenix.OdinInspector;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace TaldeVik.HighlightCenter
{
    using MediaPlayer = RenderHeads.Media.AVProVideo.MediaPlayer;
    public class HighlightCenterMediaPlayer : MonoBehaviour
    {
        [Inject] private MediaPlayer mediaPlayer;
        [SerializeField] private ApplyToMesh applyToMesh;
        [SerializeField] private MeshRenderer screen2D;
        [SerializeField] private MeshRenderer screen360;
        [SerializeField] private MeshRenderer screen180;
        [SerializeField] private GameObject loadingIcon;
        [SerializeField] private QueuedScreen queuedScreen;
        [Inject] private MediaFinishedSignal mediaFinishedSignal;
        [Inject] private ShowNextQueuedVideoSignal showNextQueuedVideoSignal;
        [Inject] private HighlightCenter.Settings highlightCenterSettings;
        [Inject(Optional = true)] private EnvironmentProvider environmentProvider;
        [Inject] private IVrHeadset Headset;
        [Inject(Optional = true)] private IAuthViewController authViewController;
        [Inject(Optional = true)] private IAkamaiAuthorizationService akamaiAuthorizationService;

        /// <summary>
        /// Used as Camera.main.farClipPlane while a 360 angle is shown; defaultFarClipPlane is
        /// restored for any other projection and whenever the screens are deactivated.
        /// </summary>
        private const float farClipPlane360Video = 5f;
        private const float defaultFarClipPlane = 1000f;
        [Inject] private HighlightCenterState highlightCenterState;
        [Inject] private ApplicationState applicationState;
        [Inject] private AnalyticsManager analyticsManager;
        
        /// <summary>
        /// Inspector button that fires the same signal a finished clip fires, so the end-of-clip
        /// path can be triggered by hand.
        /// </summary>
        [Button]
        public void FireMediaEndEvent()
        {
            mediaFinishedSignal.Fire();
        }

        public void CloseVideo()
        {
            mediaPlayer.CloseVideo();
        }

        /// <summary>
        /// Zenject calls this after injection. applyToMesh gets the player first, so frames reach
        /// whichever screen SetScreenActive selects later.
        /// </summary>
        [Inject]
        private void Construct()
        {
            applyToMesh.Player = mediaPlayer;
            // Any change of environment content pauses and hides the current video.
            environmentProvider.CurrentContent.TakeUntilDestroy(this).Subscribe(_ =>
            {
                PauseVideo();
            });

            // Clearing the angle to null pauses and hides the screens instead of opening anything.
            highlightCenterState.CurrentAngle.Where(angle => angle == null).Subscribe(angle =>
            {
                PauseVideo();
            });

            // For each angle, this waits for a game and, when the game requires auth, for the
            // authorization stream to report true. Switch drops the pending wait of an older
            // angle, so if angle A is set and then B before authorization arrives, only B is
            // emitted once authorized.
            var dataStream = highlightCenterState.CurrentAngle.Select(angle =>
                {
                    return applicationState.CurrentGame.Where(x => x != null && x.game != null)
                        .SelectMany(
                            currentGame => akamaiAuthorizationService.IsAuthorized,
                            (game, isAuthorized) => new
                            {
                                game, isAuthorized, angle
                            }
                        ).Where(x => !x.game.requires_auth ||
                                    (x.game.requires_auth && x.isAuthorized))
                        .Select(x => x.angle);
                }).Switch();

            // Null angles and angles without a video URL are dropped here, so OnAngleChanged only
            // receives angles with a URL.
            dataStream.TakeUntilDestroy(this)
                .Where(angle => !string.IsNullOrEmpty(angle?.video_url)).Subscribe(
                    OnAngleChanged);

            // Pairs each game with every authorization value. A game that requires auth while
            // unauthorized pauses playback and opens the auth view with the service.
            var authorizationDataStream = applicationState.CurrentGame
                .Where(x => x != null && x.game != null)
                .SelectMany(
                    currentGame => akamaiAuthorizationService.IsAuthorized,
                    (game, isAuthorized) => new
                    {
                        game, isAuthorized
                    });
            authorizationDataStream.Where(x => x.game.requires_auth && !x.isAuthorized).TakeUntilDestroy(this)
                .Subscribe(x =>
                {
                    PauseVideo();
                    authViewController.StartAuth(akamaiAuthorizationService);
                });
            

            // Mediaplayer events
            var mediaPlayerEvent = mediaPlayer.Events
                .AsObservable()
                .Where(_ => gameObject.activeInHierarchy)
                .TakeUntilDestroy(this)
                .Select(tuple => tuple.Item2);
            
            // close
            mediaPlayerEvent
                .Where(type => type == MediaPlayerEvent.EventType.Closing)
                .Subscribe(_ =>
                {
                    // Recentering must come before hiding, because LookAtScreen only acts while
                    // the 360 screen is still active.
                    LookAtScreen();
                    DeactivateScreens();
                });
            // end
            mediaPlayerEvent
                .Where(type => type == MediaPlayerEvent.EventType.FinishedPlaying)
                .Subscribe(_=> PauseVideo());
            // end but we really care about that one
            mediaPlayerEvent
                .Where(type => type == MediaPlayerEvent.EventType.FinishedPlaying)
                .Subscribe(_ => mediaFinishedSignal.Fire());

            // buffering
            loadingIcon.SetActive(true);
            // The loading icon is shown from construction and on buffering start, and hidden when
            // buffering finishes or playback starts.
            mediaPlayerEvent
                .Where(type => type == MediaPlayerEvent.EventType.StartedBuffering)
                .Subscribe(_ => loadingIcon.SetActive(true));
            mediaPlayerEvent
                .Where(type => type == MediaPlayerEvent.EventType.FinishedBuffering)
                .Subscribe(_ => loadingIcon.SetActive(false));
            mediaPlayerEvent
                .Where(type => type == MediaPlayerEvent.EventType.Started)
                .Subscribe(_ =>
                {
                    loadingIcon.SetActive(false);
                });
            // error
            mediaPlayerEvent
                .Where(type => type == MediaPlayerEvent.EventType.Error)
                .Subscribe(_ =>
                {
                    // An error is handled like closing: recenter first, then hide every screen.
                    LookAtScreen();
                    DeactivateScreens();
                });
            
            // queued video loading screen
            var waitTime = (int)highlightCenterSettings.queueWaitTime;
            // Number shown on the queued screen. It is reset to waitTime for each queued clip and
            // decremented once per timer tick.
            var currentWaitTime = 0;
            // Dial fill tween, replaced for each queued clip and killed on error and when the
            // repeated stream finally ends.
            Tween dialTweener = null;
            queuedScreen.root.SetActive(false);
            // While this object is active, each queued-clip signal switches to the flat screen,
            // shows the clip thumbnail, resets the counter and drains the dial from 1 to 0 over
            // waitTime seconds, ignoring time scale. A one-second timer then ticks from zero, and
            // Take(waitTime + 1) allows one tick per count: waitTime 3 shows 3, 2, 1, 0. Buffer
            // emits after the last tick, and the subscriber hides the screen. Disabling, or a
            // later value on the clip, angle or category stream, ends the countdown early;
            // RepeatUntilDestroy then resubscribes for the next signal.
            showNextQueuedVideoSignal.AsObservable
                .Where(_ => gameObject.activeSelf)
                .Do(tuple =>
                {
                    SetScreenActive(Projection.Tv);
                    var clip = tuple.Item1;
                    queuedScreen.root.SetActive(true);
                    queuedScreen.thumbnail.SetImage(clip.MainAngle.thumbnail_url);
                    currentWaitTime = waitTime;
                    queuedScreen.loadingCounter.SetText(currentWaitTime.ToString());
                    dialTweener?.Kill();
                    queuedScreen.loadingDial.fillAmount = 1;
                    dialTweener = queuedScreen.loadingDial.DOFillAmount(0, waitTime)
                        .SetEase(Ease.Linear).SetUpdate(UpdateType.Normal, true);
                })
                .SelectMany(tuple => 
                    Observable.Timer(TimeSpan.FromSeconds(0), TimeSpan.FromSeconds(1), Scheduler.MainThreadIgnoreTimeScale),
                    (tuple, x) => tuple).TakeUntilDisable(this)
                .TakeUntil(highlightCenterState.CurrentClip.Skip(1))
                .TakeUntil(highlightCenterState.CurrentAngle.Skip(1))
                .TakeUntil(highlightCenterState.CurrentCategory.Skip(1))
                .Take(waitTime + 1)
                .DoOnError(_ => { 
                    // On an error, stop the dial and hide the countdown screen before the error
                    // passes on.
                    dialTweener?.Kill();
                    queuedScreen.root.SetActive(false);})
                .Do(_ =>
                {
                    // The counter is displayed before it is decremented, so the first tick shows
                    // waitTime and the last shows 0.
                    queuedScreen.loadingCounter.SetText(currentWaitTime.ToString());
                    currentWaitTime--;
                })
                .Buffer(waitTime + 1)
                .RepeatUntilDestroy(this)
                .Finally(() =>
                {
                    // Runs once the repeated stream itself terminates, which after
                    // RepeatUntilDestroy means destruction or an error.
                    dialTweener?.Kill();
                    queuedScreen.root.SetActive(false);
                })
                .Subscribe(_ => { queuedScreen.root.SetActive(false); });

            // When the app resumes (pause is false) with this object active and the player paused,
            // play resumes one frame later.
            Observable.EveryApplicationPause()
                .TakeUntilDestroy(this)
                .Where(_ => gameObject.activeInHierarchy)
                .Where(pause => pause == false && mediaPlayer.Control.IsPaused())
                .DelayFrame(1)
                .Subscribe(_ => mediaPlayer.Play());
        }

        private void OnDestroy()
        {
            authViewController.Dispose();
        }

        /// <summary>
        /// Pauses playback, recenters if the 360 screen was showing, hides all screens and restores
        /// the far plane. It then logs a clip-stopped event with the current angle's ids and the
        /// position in seconds: 12500 ms logs 12.5, and 0 is logged when there is no control.
        /// Logging happens only when the angle has an id or a camera id.
        /// </summary>
        private void PauseVideo()
        {
            
            mediaPlayer.Pause();
            LookAtScreen();
            DeactivateScreens();
            if (!string.IsNullOrEmpty(highlightCenterState?.CurrentAngle?.Value?.id) || !string.IsNullOrEmpty(highlightCenterState?.CurrentAngle?.Value?.camera_id))
            {
                analyticsManager.LogEvent_ClipStopped(highlightCenterState?.CurrentAngle?.Value?.id, highlightCenterState?.CurrentAngle?.Value?.camera_id, (mediaPlayer.Control?.GetCurrentTimeMs() ?? 0) / 1000f);
            }
        }

        /// <summary>
        /// Shows the loading icon first. For a game that requires auth, MediaPlayerUtils receives
        /// the player and the angle's video_url by ref, so either may be replaced before the URL is
        /// opened as an absolute path or URL. Finally the screen matching the angle's projection is
        /// shown.
        /// </summary>
        private void OnAngleChanged(Angle angle)
        {
            loadingIcon.SetActive(true);

            if (applicationState.CurrentGame.Value.requires_auth)
            {
                MediaPlayerUtils.PrepareMediaPlayer("tormetro",akamaiAuthorizationService, ref mediaPlayer, ref angle.video_url);
            }
            mediaPlayer.OpenVideoFromFile(MediaPlayer.FileLocation.AbsolutePathOrURL, angle.video_url);
            SetScreenActive(angle.projection);
        }

        /// <summary>
        /// Points applyToMesh at exactly one screen and activates only that one. Any value other
        /// than 360 or 180, including Tv and unknown strings, uses the flat screen. The 360 screen
        /// is first moved to the main camera's position.
        /// </summary>
        private void SetScreenActive(string screenType)
        {
            if (screenType == Projection.ThreeSixty)
            {
                applyToMesh.MeshRenderer = screen360;
                screen360.gameObject.transform.position = Camera.main.gameObject.transform.position;
                screen360.gameObject.SetActive(true);
                screen180.gameObject.SetActive(false);
                screen2D.gameObject.SetActive(false);
            }
            else if (screenType == Projection.OneEighty)
            {
                applyToMesh.MeshRenderer = screen180;
                screen180.gameObject.SetActive(true);
                screen360.gameObject.SetActive(false);
                screen2D.gameObject.SetActive(false);
            }
            else
            {
                applyToMesh.MeshRenderer = screen2D;
                screen2D.gameObject.SetActive(true);
                screen180.gameObject.SetActive(false);
                screen360.gameObject.SetActive(false);
            }

            SetCameraFarPlane(screenType);
        }

        private void SetCameraFarPlane(string screenType)
        {
            // With no main camera, this logs an error and leaves the far plane unchanged.
            if (Camera.main == null)
            {
                Debug.LogError("[HighlightCenter] Trying to set camera plane when there's no camera");
                return;
            }
            
            if (screenType == Projection.ThreeSixty)
            {
                Camera.main.farClipPlane = farClipPlane360Video;
            }
            else
            {
                //go back to default
                Camera.main.farClipPlane = defaultFarClipPlane;
            }
        }

        /// <summary>
        /// Recenters the headset only when the 360 screen is active, so callers run it before
        /// DeactivateScreens.
        /// </summary>
        private void LookAtScreen()
        {
            if (screen360.gameObject.activeSelf)
            {
                Headset.Recenter();
            }
        }


        /// <summary>
        /// Passing Projection.None makes SetCameraFarPlane restore the default far plane.
        /// </summary>
        private void DeactivateScreens()
        {
            screen180.gameObject.SetActive(false);
            screen2D.gameObject.SetActive(false);
            screen360.gameObject.SetActive(false);
            SetCameraFarPlane(Projection.None);
        }

        private void OnPOVEntered(GamePOV obj)
        {
            CloseVideo();
        }

        public class Factory : Factory<HighlightCenterMediaPlayer>
        {
        }

        /// <summary>
        /// Inspector-assigned parts of the countdown screen shown before a queued clip: its root,
        /// the clip thumbnail, the dial that drains to zero, and the numeric counter.
        /// </summary>
        [Serializable]
        public class QueuedScreen
        {
            [SerializeField] public GameObject root;
            [SerializeField] public URLImage thumbnail;
            [SerializeField] public Image loadingDial;
            [SerializeField] public TextMeshProUGUI loadingCounter;
        }
    }
}

/*
 * Drives one video screen in the scene: a skinned mesh that morphs between imax, flat and stadium
 * shapes, plus a calibrated mesh, both fed by the injected MediaPlayer through ApplyToMesh.
 * SetActive(true) attaches HandleMediaPlayerEvent, moves the video UI and screen trigger to this
 * screen's pins, and starts watching app pauses. Deactivating undoes these steps, stops the player
 * and fades out. Play opens the first video of a content entry and positions the calibrated mesh
 * from its calibration group. Between playbacks the class remembers the last content id and
 * closing time, so reopening the same content resumes there.
 */
using TaldeVik.Data.Model;
using TaldeVik.Data.Repositories;
using Zenject;
using TaldeVik.Environment;
using TaldeVik.Security;
using TaldeVik.Services.VrInput;
using TaldeVik.States;
using ScreenActions = TaldeVik.States.ScreenActions;
using RenderHeads.Media.AVProVideo;
using Redux;
using System;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UniRx;

namespace TaldeVik.Screen
{
    using MediaPlayer = RenderHeads.Media.AVProVideo.MediaPlayer;
    public class DynamicScreen : MonoBehaviour, IScreen
    {
        [SerializeField]
        private SkinnedMeshRenderer skinnedMeshRenderer;

        [SerializeField] private MeshRenderer calibratedMeshRender;

        [SerializeField]
        private float transitionDuration;

        /// <summary>
        /// Blend shape indices on skinnedMeshRenderer that Transition tweens toward the chosen
        /// Params weights.
        /// </summary>
        [SerializeField]
        private int imaxBlendShapeIndex;

        [SerializeField]
        private int flatBlendShapeIndex;

        /// <summary>
        /// Target weights for each screen mode, given as imax and flat blend shape weights.
        /// </summary>
        [SerializeField]
        private Params imaxParams;

        [SerializeField]
        private Params flatParams;

        [SerializeField]
        private Params stadiumParams;

        /// <summary>
        /// Name of the material colour property whose alpha Fade and SetAlpha change. Awake logs an
        /// error if the shader lacks this property.
        /// </summary>
        [SerializeField]
        private string shaderFadeColorName;

        [SerializeField]
        private ApplyToMesh applyToMesh;

        [SerializeField]
        private Transform ScreenTriggerPin;

        [SerializeField]
        private Transform VideoUIPin;

        [Inject]
        MediaPlayer mediaPlayer;
        [Inject]
        IFoxAuthorizationService authorizationService;
        [Inject]
        ActivateMediaControlSignal activateMediaControl;
        [Inject]
        DisableMediaControlSignal disableMediaControl;
        [Inject]
        MagicWindowSignal magicWindowSignal;
        [Inject]
        EnvironmentProvider environmentProvider;
        [Inject]
        ScreenState screenState;
        [Inject]
        Store store;
        [Inject]
        CDIViewState cdiViewState;
        [Inject]
        VideoUISetParentSignal videoUiParentSignal;
        [Inject]
        ScreenTriggerSetParentSignal screenTriggerParentSignal;
        [Inject]
        ICalibrationGroupRepository calibrationGroupRepository;

        private const float TransitionTime = 1f;

        /// <summary>
        /// Content id of the last opened video. FirstFrameReady compares it with the current
        /// content to decide whether to seek back.
        /// </summary>
        private string previousContentID;
        /// <summary>
        /// Player time read at Closing and used as the seek target when the same content reopens.
        /// ResetCurrentTime sets it back to 0.
        /// </summary>
        private float currentTime;
        /// <summary>
        /// Keeps SetActive(true) from adding HandleMediaPlayerEvent a second time when it is called
        /// repeatedly.
        /// </summary>
        bool isListenerEnabled;

        /// <summary>
        /// Subscription to the magic window signal. It is replaced on each first frame and disposed
        /// on deactivation.
        /// </summary>
        private IDisposable mwSignalDisposable;
        private IDisposable pauseStream;

        private void Awake()
        {
            // ApplyToMesh needs the player before any video frame can reach a mesh.
            applyToMesh.Player = mediaPlayer;
            if (skinnedMeshRenderer.material.HasProperty(shaderFadeColorName) == false)
            {
                Debug.LogError($"[DynamicScreen] The material shader does not have the property {shaderFadeColorName}.", this);
            }
        }

        private void Start()
        {
            // The screen starts fully transparent and appears only when SetActive(true) fades it
            // in.
            SetAlpha(0);
        }

        public IObservable<Unit> SetToImax()
        {
            return Transition(imaxParams);
        }

        public IObservable<Unit> SetToFlat()
        {
            return Transition(flatParams);
        }

        public IObservable<Unit> SetToStadium()
        {
            return Transition(stadiumParams);
        }

        /// <summary>
        /// Tweens both blend shapes to the target weights at the same time over transitionDuration.
        /// Each subject completes when its tween ends, and WhenAll waits for both, so callers are
        /// notified only after the whole morph.
        /// </summary>
        private IObservable<Unit> Transition(Params param)
        {
            Subject<Unit> imaxObserver = new Subject<Unit>();
            Subject<Unit> flatObserver = new Subject<Unit>();

            DOTween.To(() =>
                {
                    return skinnedMeshRenderer.GetBlendShapeWeight(imaxBlendShapeIndex);
                }, 
                (x) => 
                {
                    skinnedMeshRenderer.SetBlendShapeWeight(imaxBlendShapeIndex, x);
                }, 
                param.imaxWeight, 
                transitionDuration)
            .OnComplete(() =>
            {
                imaxObserver.OnCompleted();
            });

            DOTween.To(() =>
                {
                    return skinnedMeshRenderer.GetBlendShapeWeight(flatBlendShapeIndex);
                },
                (x) =>
                {
                    skinnedMeshRenderer.SetBlendShapeWeight(flatBlendShapeIndex, x);
                },
                param.flatWeight,
                transitionDuration)
            .OnComplete(() =>
            {
                flatObserver.OnCompleted();
            });
            
            return Observable.WhenAll(imaxObserver, flatObserver);
        }
        /// <summary>
        /// Switches which renderer is shown and which one ApplyToMesh draws video onto. The switch
        /// is immediate, so the returned observable emits at once.
        /// </summary>
        public IObservable<Unit> SetCalibratedScreen(bool isCalibrationRequired)
        {
            if (isCalibrationRequired)
            {
                skinnedMeshRenderer.enabled = false;
                calibratedMeshRender.enabled = true;
                applyToMesh.MeshRenderer = calibratedMeshRender;
            }
            else
            {
                skinnedMeshRenderer.enabled = true;
                calibratedMeshRender.enabled = false;
                applyToMesh.MeshRenderer = skinnedMeshRenderer;
            }
            return Observable.ReturnUnit();
        }


        private void HandleMediaPlayerEvent(MediaPlayer player, MediaPlayerEvent.EventType eventType, ErrorCode errorCode)
        {
            switch (eventType)
            {
                // Disposing the old subscription first keeps a single magic window listener. Each
                // magic window signal then resets the media controls by disabling and reactivating
                // them.
                case MediaPlayerEvent.EventType.FirstFrameReady:
                    if (mwSignalDisposable != null)
                        mwSignalDisposable.Dispose();
                    mwSignalDisposable = magicWindowSignal
                        .AsObservable
                        .TakeUntilDisable(this)
                        .Subscribe((_) => {
                            disableMediaControl.Fire();
                            activateMediaControl.Fire(mediaPlayer.Control, mediaPlayer.Info);
                        });
                    activateMediaControl.Fire(mediaPlayer.Control, mediaPlayer.Info);
                    // Example: content A closes with currentTime 42000, then A is opened again,
                    // and the first frame seeks to 42000. Opening content B instead records B and
                    // plays without seeking.
                    if(environmentProvider.CurrentContentVideo.Value.ContentId.Equals(previousContentID))
                    {
                        mediaPlayer.Control.SeekFast(currentTime);
                    }
                    else
                    {
                        previousContentID = environmentProvider.CurrentContentVideo.Value.ContentId;
                    }
                    break;

                case MediaPlayerEvent.EventType.Started:
                    // For 2D screen content, fullscreen is restored only if FinishedPlaying had
                    // turned it off. The flag is then cleared, so a fullscreen exit with any other
                    // cause is left as is.
                    if(environmentProvider.CurrentContentVideo.Value.Type == "2dScreen")
                    {
                        if (screenState.autoExitedFullScreen)
                        {
                            store.Dispatch(new ScreenActions.SetIsFullscreenWithTimer() { IsFullscreen = true, TransitionTime = TimeSpan.FromSeconds(1.0f) }, screenState);
                            screenState.autoExitedFullScreen = false;
                        }

                    }
                    break;
                case MediaPlayerEvent.EventType.FinishedPlaying:
                    // When a 2D video ends in fullscreen, the screen leaves fullscreen over 0.5
                    // seconds and records that it did so. This lets the next Started event return
                    // to fullscreen.
                    if (environmentProvider.CurrentContentVideo.Value.Type == "2dScreen")
                    {
                        if (screenState.IsFullscreen.Value)
                        {
                            store.Dispatch(new ScreenActions.SetIsFullscreenWithTimer() { IsFullscreen = false, TransitionTime = TimeSpan.FromSeconds(0.5f) }, screenState);
                            screenState.autoExitedFullScreen = true;
                        }
                    }

                    // Every finished video, of any type, activates the CDI view.
                    cdiViewState.SetIsActive(isActive: true);
                    break;
                case MediaPlayerEvent.EventType.Closing:
                    // Saved so that a later FirstFrameReady of the same content can seek back to
                    // this time.
                    currentTime = mediaPlayer.Control.GetCurrentTimeMs();
                    break;
            }
        }

        /// <summary>
        /// Returns without doing anything when the content, its video list or the first video's uri
        /// is missing.
        /// </summary>
        public void Play(ContentVideo contentVideo)
        {
            if (contentVideo == null)
            {
                return;
            }

            if (contentVideo.Videos == null)
            {
                return;
            }

            // On the very first Play the id is recorded here. The first frame therefore counts as
            // the same content and seeks to currentTime, which is 0 unless set earlier.
            if (previousContentID == null)
            {
                previousContentID = contentVideo.ContentId;
            }
            
            var uri = contentVideo.Videos?.FirstOrDefault()?.uri;
            
            if (string.IsNullOrEmpty(uri))
            {
                return;
            }

            // The uri and player are passed by reference, so the helper may change them based on
            // the token type and authorization before the video opens.
            MediaPlayerUtils.PrepareMediaPlayer(contentVideo.TokenType, authorizationService, ref mediaPlayer, ref uri);
            mediaPlayer.OpenVideoFromFile(MediaPlayer.FileLocation.AbsolutePathOrURL, uri);

            // Positions, rotates and scales the calibrated mesh from the calibration group found
            // for this content and video, each time the lookup emits.
            calibrationGroupRepository.FindForContent(contentVideo.ContentId, contentVideo.VideoId)
                .Subscribe((CalibrationGroup group) =>
                {
                    calibratedMeshRender.transform.position = group.Screen.position;
                    calibratedMeshRender.transform.rotation = Quaternion.Euler(group.Screen.rotation);
                    calibratedMeshRender.transform.localScale = group.Screen.scale;

                });
        }

        public IObservable<Unit> SetActive(bool active)
        {
            if (active)
            {
                if (!isListenerEnabled)
                {
                    mediaPlayer.Events.AddListener(HandleMediaPlayerEvent);
                    isListenerEnabled = true;
                }
                // Moves the video UI and the screen trigger onto this screen's pins.
                videoUiParentSignal.Fire(VideoUIPin);
                screenTriggerParentSignal.Fire(ScreenTriggerPin);

                // Any earlier pause subscription is disposed first, so only one watcher reacts to
                // pause events.
                if (pauseStream != null)
                    pauseStream.Dispose();
                pauseStream =
                    Observable.EveryApplicationPause().Do((paused) => 
                    {
                        // Only live content reacts here. Pausing the app pauses the player, and
                        // resuming calls Play again with the current content instead of unpausing.
                        if (environmentProvider.CurrentContentVideo.Value.Videos.FirstOrDefault().isLive)
                        {
                            if (paused)
                            {
                                mediaPlayer.Control.Pause();
                            }
                            else
                            {
                                Play(environmentProvider.CurrentContentVideo.Value);
                            }
                        }
                    }).DelayFrame(2, FrameCountType.Update).Subscribe();
            }
            else
            {
                // Teardown mirrors activation: media controls are disabled, the magic window and
                // pause subscriptions are dropped, the listener is removed and playback stops
                // before the fade out.
                disableMediaControl.Fire();
                if (mwSignalDisposable != null)
                    mwSignalDisposable.Dispose();
                mediaPlayer.Events.RemoveListener(HandleMediaPlayerEvent);
                isListenerEnabled = false;
                mediaPlayer.Stop();

                if(pauseStream != null)
                    pauseStream.Dispose();
            }

            return Fade(active);
        }

        /// <summary>
        /// If the alpha already equals the target, the observable completes at once without a
        /// tween. Otherwise an AsyncSubject emits once when the tween ends and replays that value
        /// to later subscribers.
        /// </summary>
        private IObservable<Unit> Fade(bool show)
        {
            var showObserver = new AsyncSubject<Unit>();
            float alpha = show ? 1 : 0;
            if (skinnedMeshRenderer.material.GetColor(shaderFadeColorName).a.AlmostEquals(alpha, float.Epsilon))
            {
                return Observable.ReturnUnit();
            }
            else
            {
                DOTween.ToAlpha(
                        () => skinnedMeshRenderer.material.GetColor(shaderFadeColorName),
                        (color) => skinnedMeshRenderer.material.SetColor(shaderFadeColorName, color),
                        alpha,
                        transitionDuration)
                    .OnComplete(() =>
                    {
                        showObserver.OnNext(Unit.Default);
                        showObserver.OnCompleted();
                    });
            }
            
            return showObserver;
        }

        private void SetAlpha(float alpha)
        {
            var color = skinnedMeshRenderer.material.GetColor(shaderFadeColorName);
            color.a = alpha;

            skinnedMeshRenderer.material.SetColor(shaderFadeColorName, color);
        }

        /// <summary>
        /// Clearing the saved time makes the next reopen of the same content seek to 0 instead of
        /// the last closing point.
        /// </summary>
        public void ResetCurrentTime()
        {
            currentTime = 0;
        }

        /// <summary>
        /// Blend shape targets for one screen mode, read by Transition.
        /// </summary>
        [Serializable]
        public class Params
        {
            public float imaxWeight;
            public float flatWeight;
        }
    }
}

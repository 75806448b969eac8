/*
 * Shows the 360 sphere screen and plays a ContentVideo's first entry on the shared MediaPlayer.
 * SetActive(true) pins the video UI and screen trigger to this screen's anchors through signals,
 * and adds the player event handler once, tracked by isListenerEnabled. SetActive(false) disposes
 * the magic-window subscription, disables media controls, removes the handler and closes the
 * video. On the first frame, media controls are enabled, and they are re-enabled after each
 * magic-window signal. When playback finishes, the default environment loads, then the headset
 * recentres and the CDI view state turns back on.
 */
namespace TaldeVik.Screen
{
    using System;
    using System.Linq;
    using UnityEngine;
    using Zenject;
    using UniRx;
    
    using RenderHeads.Media.AVProVideo;
    using TaldeVik.Environment;
    using TaldeVik.Services.VrInput;
    using TaldeVik.Security;
    using TaldeVik.Data.Repositories;
    using static RenderHeads.Media.AVProVideo.MediaPlayerEvent;

    public class SphereScreen : MonoBehaviour, IScreen
    {
        [SerializeField] GameObject screenRoot;
        [SerializeField] Transform ScreenTriggerPin;
        [SerializeField] Transform VideoUIPin;
        
        [Inject] MediaPlayer mediaPlayer;
        [Inject] EnvironmentProvider environmentProvider;
        [Inject] CDIViewState cdiViewState;
        [Inject] ActivateMediaControlSignal activateMediaControl;
        [Inject] DisableMediaControlSignal disableMediaControl;
        [Inject] MagicWindowSignal magicWindowSignal;
        [Inject] VideoUISetParentSignal videoUiParentSignal;
        [Inject] ScreenTriggerSetParentSignal screenTriggerParentSignal;
        [Inject] IVrHeadset headset;
        [Inject] IFoxAuthorizationService authorizationService;
        bool isListenerEnabled;
        IDisposable mwSignalDisposable;

        void Start()
        {
            // Points this object's ApplyToMesh at the injected player so the sphere shows its
            // frames.
            GetComponent<ApplyToMesh>().Player = mediaPlayer;
        }

        void HandleMediaPlayerEvent(MediaPlayer player, MediaPlayerEvent.EventType eventType, ErrorCode errorCode)
        {
            if (eventType == MediaPlayerEvent.EventType.FirstFrameReady)
            {
                // Drops any earlier subscription, so repeated first-frame events keep only one
                // magic-window handler. TakeUntilDisable ends it when this component is disabled.
                mwSignalDisposable?.Dispose();
                mwSignalDisposable = magicWindowSignal.AsObservable
                    .TakeUntilDisable(this)
                    .Subscribe(_ =>
                    {
                        // Disabling then re-firing resets the media controls against the current
                        // player.
                        disableMediaControl.Fire();
                        activateMediaControl.Fire(mediaPlayer.Control, mediaPlayer.Info);
                    });
                activateMediaControl.Fire(mediaPlayer.Control, mediaPlayer.Info);
            }
            if(eventType == MediaPlayerEvent.EventType.FinishedPlaying)
            {
                environmentProvider.LoadDefaultEnvironment().Subscribe(_ =>
                {
                    headset.Recenter();
                    cdiViewState.SetIsActive(true);
                });
            }
        }

        public void Play(ContentVideo contentVideo)
        {
            if (contentVideo == null)
                return;

            if (contentVideo.Videos == null)
                return;

            // Only the first video entry is used. An empty list yields a null uri and the method
            // returns.
            var uri = contentVideo.Videos?.FirstOrDefault()?.uri;

            if (string.IsNullOrEmpty(uri))
                return;

            // Both arguments are passed by ref, so this call can change the player and the URI
            // opened below.
            MediaPlayerUtils.PrepareMediaPlayer(contentVideo.TokenType, authorizationService, ref mediaPlayer, ref uri);

            mediaPlayer.OpenVideoFromFile(MediaPlayer.FileLocation.AbsolutePathOrURL, uri, true);
        }

        public IObservable<Unit> SetActive(bool active)
        {
            screenRoot.SetActive(active);
            if (active)
            {
                videoUiParentSignal.Fire(VideoUIPin);
                screenTriggerParentSignal.Fire(ScreenTriggerPin);
                // Prevents a second copy of the handler when SetActive(true) is called again while
                // already active.
                if (!isListenerEnabled)
                {
                    mediaPlayer.Events.AddListener(HandleMediaPlayerEvent);
                    isListenerEnabled = true;
                }
            }
            else
            {
                mwSignalDisposable?.Dispose();
                disableMediaControl.Fire();
                mediaPlayer.Events.RemoveListener(HandleMediaPlayerEvent);
                isListenerEnabled = false;
                mediaPlayer.CloseVideo();
            }
            // Emits one value and completes, letting ScreenProvider chain the next step.
            return Observable.ReturnUnit();
        }
    }
}

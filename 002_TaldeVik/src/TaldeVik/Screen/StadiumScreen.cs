/*
 * Plays a ContentVideo on the stadium screen's shared MediaPlayer and shapes the screen from its
 * calibration group. Play opens the first video's URI, then looks up the group by content and
 * video id and hands its screen data to ScreenMorpher.MorphTo. SetActive shows or hides the root,
 * and attaches or detaches the player event handler, stopping playback when hidden. The first
 * frame activates media controls, and the end of playback turns the CDI view state back on.
 */
namespace TaldeVik.Screen
{
    using System;
    using System.Linq;
    using UnityEngine;
    using Zenject;
    using UniRx;

    using RenderHeads.Media.AVProVideo;

    using TaldeVik.Data.Repositories;
    using TaldeVik.Services.VrInput;

    using static RenderHeads.Media.AVProVideo.MediaPlayerEvent;

    public class StadiumScreen : MonoBehaviour, IScreen
    {
        [SerializeField] ScreenMorpher screenMorpher;
        [SerializeField] GameObject screenRoot;

        [Inject] ICalibrationGroupRepository calibrationGroupRepository;
        [Inject] MediaPlayer mediaPlayer;
        [Inject] CDIViewState cdiViewState;
        [Inject] ActivateMediaControlSignal activateMediaControl;
        [Inject] DisableMediaControlSignal disableMediaControl;
        [Inject] MagicWindowSignal magicWindowSignal;
        
        void Start()
        {
            GetComponent<ApplyToMesh>().Player = mediaPlayer;
        }

        void HandleMediaPlayerEvent(MediaPlayer player, MediaPlayerEvent.EventType eventType, ErrorCode errorCode)
        {
            if (eventType == MediaPlayerEvent.EventType.FirstFrameReady)
            {
                activateMediaControl.Fire(mediaPlayer.Control, mediaPlayer.Info);
            }
            if(eventType == MediaPlayerEvent.EventType.FinishedPlaying)
            {
                cdiViewState.SetIsActive(true);
            }
        }
        
        public void Play(ContentVideo contentVideo)
        {
            if (contentVideo == null)
                return;

            if (contentVideo.Videos == null)
                return;

            // A missing or empty first URI returns before opening video or looking up calibration.
            var uri = contentVideo.Videos?.FirstOrDefault()?.uri;

            if (string.IsNullOrEmpty(uri))
                return;

            mediaPlayer.OpenVideoFromFile(MediaPlayer.FileLocation.AbsolutePathOrURL, uri, true);

            // The morph happens whenever the repository emits, which is after the video open has
            // already been requested.
            calibrationGroupRepository.FindForContent(contentVideo.ContentId, contentVideo.VideoId).Subscribe(group => 
            {
                screenMorpher.MorphTo(group.Screen);
            });
        }

        public IObservable<Unit> SetActive(bool active)
        {
            screenRoot.SetActive(active);
            if (active)
            {
                mediaPlayer.Events.AddListener(HandleMediaPlayerEvent);
            }
            else
            {
                mediaPlayer.Events.RemoveListener(HandleMediaPlayerEvent);
                mediaPlayer.Stop();
            }
            // Emits one value and completes, letting callers chain on it.
            return Observable.ReturnUnit();
        }
    }
}

/*
 * Binds playback buttons, a timeline scrubber and a volume slider to whichever IMediaControl and
 * IMediaInfo are passed to Activate. Each Activate first clears the subscriptions left by the
 * previous one, so a reactivated view does not stack handlers; Disable clears them as well. Volume
 * makes a round trip through the Redux store: slider changes dispatch an action, and the player
 * follows MediaPlayerState.MediaPlayerVolume. Every user action emits on InteractionStream before
 * it runs, which the magic-window controller uses to postpone hiding the panel.
 */
using System;
using TaldeVik.States;
using Redux;
using RenderHeads.Media.AVProVideo;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using MediaPlayerActions = TaldeVik.States.MediaPlayerActions;

namespace TaldeVik
{
    public class DefaultMediaControls : MonoBehaviour, IMediaControlView
    {
        /// <summary>
        /// Seek step in milliseconds: 15 * 1000 = 15000, so 15 seconds per forward or backward
        /// press.
        /// </summary>
        private const float JumpValue = 15 * 1000;

        [SerializeField] private IMediaTimeLine scrubber;
        [SerializeField] private Button forward;
        [SerializeField] private Button backward;
        [SerializeField] private Button playPause;
        [SerializeField] private Sprite playIcon;
        [SerializeField] private Sprite pauseIcon;
        [SerializeField] private Color defaultIconColor;
        [SerializeField] private Color disabledIconColor;
        [SerializeField] private Image forwardIcon;
        [SerializeField] private Image backwardIcon;

        [Inject] private Store store;
        [Inject] private MediaPlayerState mediaPlayerState;

        private CompositeDisposable disposables = new CompositeDisposable();

        private IMediaInfo mediaInfo;
        private IMediaControl mediaControls;
        private readonly Subject<Unit> interactionStream = new Subject<Unit>();
        [SerializeField] private Image playPauseIcon;
        private VolumeSlider volumeSlider;

        void Awake()
        {
            // Overwrites any serialized scrubber with the first IMediaTimeLine found on this
            // object or its children.
            scrubber = GetComponentInChildren<IMediaTimeLine>();
            volumeSlider = GetComponentInChildren<VolumeSlider>();
        }

        public IObservable<Unit> InteractionStream => interactionStream;

        /// <summary>
        /// The play state the icon was last drawn for, so the per-frame check swaps the sprite only
        /// when playback starts or stops.
        /// </summary>
        private bool playSpriteChangeFlag;

        public void Activate(IMediaControl controls, IMediaInfo info)
        {
            disposables.Clear();
            mediaControls = controls;
            mediaInfo = info;

            playPauseIcon.sprite = mediaControls.IsPlaying() ? pauseIcon : playIcon;
            playSpriteChangeFlag = mediaControls.IsPlaying();

            // Runs every frame until cleared. It moves the scrubber to the current position within
            // the duration and refreshes the play/pause icon when the play state changes.
            Observable.EveryUpdate()
                .Subscribe(_ =>
                {
                    scrubber.UpdateRange(controls.GetCurrentTimeMs(), info.GetDurationMs());

                    if (playSpriteChangeFlag != mediaControls.IsPlaying())
                    {
                         playPauseIcon.sprite = mediaControls.IsPlaying() ? pauseIcon : playIcon;
                        playSpriteChangeFlag = mediaControls.IsPlaying();
                    }
                }).AddTo(disposables);

            // Slider values are not sent to the player directly. The dispatched action updates
            // MediaPlayerState, and the subscription below applies that value to the player.
            volumeSlider.Seek
                .Do(_ => { interactionStream.OnNext(Unit.Default); })
                .Subscribe(volume =>
                {
                    store.Dispatch(new MediaPlayerActions.SetMediaPlayerVolume(volume), mediaPlayerState);
                }).AddTo(disposables);

            mediaPlayerState.MediaPlayerVolume.Subscribe(volume => { mediaControls.SetVolume(volume); }).AddTo(disposables);
            // Applies the stored volume to the player and the slider right away, so both start
            // from the shared value.
            mediaControls.SetVolume(mediaPlayerState.MediaPlayerVolume.Value);
            
            volumeSlider.SetSliderValue(mediaPlayerState.MediaPlayerVolume.Value);

            // A duration of 0 or less leaves all three transport buttons disabled and greyed, with
            // no click, scrubber or timeline handlers bound.
            if (mediaInfo.GetDurationMs() > 0f)
            {
                forward.interactable = true;
                backward.interactable = true;
                playPause.interactable = true;
                
                forwardIcon.color = defaultIconColor;
                backwardIcon.color = defaultIconColor;
                playPauseIcon.color = defaultIconColor;

                // Forward adds 15000 ms to the current time, so 42000 becomes 57000. Backward
                // subtracts the same amount, so 42000 becomes 27000.
                forward.OnClickAsObservable()
                    .Do(_ => { interactionStream.OnNext(Unit.Default); })
                    .Subscribe(_ => { mediaControls.SeekFast(controls.GetCurrentTimeMs() + JumpValue); })
                    .AddTo(disposables);

                backward.OnClickAsObservable().Do(_ => { interactionStream.OnNext(Unit.Default); })
                    .Subscribe(_ => { mediaControls.SeekFast(controls.GetCurrentTimeMs() - JumpValue); })
                    .AddTo(disposables);

                playPause.OnClickAsObservable().Do(_ => { interactionStream.OnNext(Unit.Default); })
                    .Subscribe(_ =>
                    {
                        if (mediaControls.IsPlaying())
                            mediaControls.Pause();
                        else
                            mediaControls.Play();
                    }).AddTo(disposables);

                scrubber.Seek.Do(_ => { interactionStream.OnNext(Unit.Default); })
                    .Subscribe(mediaControls.SeekFast)
                    .AddTo(disposables);

                // LIVE disables forward and seeks to the full duration, which is the end. VOD and
                // REWINDED_LIVE enable forward again. This subscription ends on Disable or when
                // this component is disabled, whichever comes first.
                scrubber.CurrentTimelineState.TakeUntilDisable(this)
                    .Subscribe(state =>
                    {
                        switch (state)
                        {
                            case TimeLineState.LIVE:
                                forward.interactable = false;
                                forwardIcon.color = disabledIconColor;
                                mediaControls.SeekFast(info.GetDurationMs());
                                break;
                            case TimeLineState.VOD:
                            case TimeLineState.REWINDED_LIVE:
                                forward.interactable = true;
                                forwardIcon.color = defaultIconColor;
                                break;
                        }
                    }).AddTo(disposables);
            }
            else
            {
                forward.interactable = false;
                backward.interactable = false;
                playPause.interactable = false;
                
                forwardIcon.color = disabledIconColor;
                backwardIcon.color = disabledIconColor;
                playPauseIcon.color = disabledIconColor;
            }
        }

        public void Disable()
        {
            disposables.Clear();
        }
    }
}

/*
 * Drives a seek bar steered by the VR device pointer. Callers push the playback position and
 * length in milliseconds through UpdateRange, which moves the fill, the marker and the time
 * labels. While the pointer is inside the bar, Update slides the marker to the ray hit and works
 * out the hovered timestamp, and a click publishes that timestamp on Seek. A TimeLineState stream
 * restyles the bar: the first content video's isLive flag picks LIVE or VOD, a seek during LIVE
 * moves to REWINDED_LIVE, and the live dot returns it to LIVE.
 */
using System;
using System.Linq;
using DG.Tweening;
using TaldeVik;
using TaldeVik.Environment;
using SolveTor;
using LorraRex;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace TaldeVik
{
    public class MediaTimeline : MonoBehaviour, IMediaTimeLine, IPointerEnterHandler, IPointerExitHandler,
        IPointerClickHandler
    {
        [SerializeField] private TextMeshProUGUI currentTimeText;
        [SerializeField] private TextMeshProUGUI durationText;
        [SerializeField] private TextMeshProUGUI timestampText;
        [SerializeField] private Image currentTimeFill;
        [SerializeField] private GameObject currentTimeMarker;
        [SerializeField] private float currentTime;
        [SerializeField] private float duration;
        /// <summary>
        /// True while the pointer steers the marker; UpdateRange then leaves the marker where the
        /// pointer put it, so playback updates do not fight the hover.
        /// </summary>
        [SerializeField] private bool isSeeking;

        [SerializeField] private Color liveColor;
        [SerializeField] private Color nonLiveColor;
        [SerializeField] private Sprite liveDot;
        [SerializeField] private Sprite nonLiveDot;
        [SerializeField] private Button liveDotIndicator;

        [Inject] private readonly TaldeVik.Services.VrInput.IVrDevicePointer pointer;
        [Inject] private readonly EnvironmentProvider environmentProvider;

        /// <summary>
        /// Milliseconds under the marker, written by UpdateSeek and published by OnPointerClick.
        /// </summary>
        private float timestampHoveredMs;

        private RectTransform rectTransform;
        private GameObject timeStampGameObj;
        private bool inBounds;

        private Subject<TimeLineState> timelineStateSubject = new Subject<TimeLineState>();
        public IObservable<TimeLineState> CurrentTimelineState => timelineStateSubject;
        
        private readonly Subject<float> seekSubject = new Subject<float>();
        /// <summary>
        /// Last state seen by the OnEnable subscription; OnPointerClick checks it to turn LIVE into
        /// REWINDED_LIVE.
        /// </summary>
        private TimeLineState lastTimelineState;

        private Image timeMarker;

        /// <summary>
        /// Both values are milliseconds. It needs rectTransform, which OnEnable sets, so it must
        /// not run before the first enable. The marker x is progress times width minus half the
        /// width, which assumes a centred pivot. For example, width 400 with 30000 of 120000 ms
        /// gives progress 0.25 and x = 100 - 200 = -100.
        /// </summary>
        public void UpdateRange(float currentTime, float duration)
        {
            this.currentTime = currentTime;
            this.duration = duration;

            // A duration of zero or less shows a full bar instead of dividing by zero. Progress is
            // not clamped, so a currentTime past duration places the marker beyond the right edge.
            var progress = duration > 0 ? currentTime / duration : 1;
            var markerX = rectTransform.rect.width * progress - rectTransform.rect.width / 2f;

            var position = new Vector3(markerX, 0, 0);

            if (!isSeeking)
            {
                currentTimeMarker.transform.localPosition = position;
            }
            
            currentTimeText.text = TimeSpan.FromMilliseconds(currentTime).ToTimeString();
            currentTimeFill.fillAmount = progress;
            durationText.text = TimeSpan.FromMilliseconds(duration).ToTimeString();
        }

        public IObservable<float> Seek => seekSubject;

        private void OnEnable()
        {
            rectTransform = GetComponent<RectTransform>();
            // The timestamp label's parent is the tooltip that gets shown and hidden; with no
            // label, every tooltip step is skipped.
            timeStampGameObj = timestampText != null ? timestampText.transform.parent.gameObject : null;

            timeMarker = currentTimeMarker.GetComponent<Image>();
            
            // TakeUntilDisable ends each subscription on disable, so each enable builds a fresh
            // set without stacking handlers.
            CurrentTimelineState.TakeUntilDisable(this).Subscribe(state =>
            {
                lastTimelineState = state;
                switch (state)
                {
                    case TimeLineState.LIVE:
                        durationText.gameObject.SetActive(false);
                        currentTimeFill.color = liveColor;
                        timeMarker.color = liveColor;
                        liveDotIndicator.gameObject.SetActive(true);

                        liveDotIndicator.GetComponent<Image>().SetSprite(liveDot);

                        liveDotIndicator.interactable = false;
                        break;
                    case TimeLineState.VOD:
                        durationText.gameObject.SetActive(true);
                        currentTimeFill.color = nonLiveColor;
                        timeMarker.color = nonLiveColor;
                        liveDotIndicator.gameObject.SetActive(false);
                        break;
                    // Keeps the LIVE colours, swaps the dot to the non-live sprite and makes it
                    // clickable, so the user can return to live.
                    case TimeLineState.REWINDED_LIVE:
                        durationText.gameObject.SetActive(false);
                        liveDotIndicator.gameObject.SetActive(true);

                        liveDotIndicator.GetComponent<Image>().SetSprite(nonLiveDot);

                        liveDotIndicator.interactable = true;
                        break;
                }
            });

            // The dot is interactable only in REWINDED_LIVE. Clicking it pushes LIVE, which
            // restyles the bar but publishes nothing on Seek.
            liveDotIndicator.OnClickAsObservable().TakeUntilDisable(this).Subscribe(_ => { timelineStateSubject.OnNext(TimeLineState.LIVE); });

            // Only the first entry of Videos decides live or VOD, and content with no videos
            // leaves the state as it was. This is subscribed after the state handler, so a value
            // emitted at once on subscribe is still styled.
            environmentProvider.CurrentContentVideo.Where(x => x != null && x.Videos.FirstOrDefault() != null)
                .TakeUntilDisable(this)
                .Subscribe(video => { SetupTimeLine(video.Videos.FirstOrDefault().isLive); });
           
            // Redraws from the serialized values, so the bar is drawn before any new range
            // arrives.
            UpdateRange(currentTime, duration);

            if (timeStampGameObj == null) return;
            timeStampGameObj.SetActive(false);
        }


        public void OnPointerEnter(PointerEventData eventData)
        {
            inBounds = true;
            if (timeStampGameObj != null) timeStampGameObj.SetActive(true);
            // Tweens the height to 12 over half a second while hovered; OnPointerExit tweens it
            // back to 8.
            rectTransform.DOSizeDelta(new Vector2(rectTransform.sizeDelta.x, 12), .5f);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            inBounds = false;
            if (timeStampGameObj != null) timeStampGameObj.SetActive(false);
            // Clearing isSeeking on exit lets UpdateRange move the marker again.
            isSeeking = false;
            rectTransform.DOSizeDelta(new Vector2(rectTransform.sizeDelta.x, 8), .5f);
        }

        private void Update()
        {
            UpdateHover();
        }

        /// <summary>
        /// Runs every frame but acts only while the pointer is inside the bar and hitting
        /// something. The ray's world hit point is converted into the bar's local space, and only
        /// its x is kept, so the marker slides along the bar.
        /// </summary>
        private void UpdateHover()
        {
            if (pointer.CurrentPointee == null || !inBounds)
            {
                return;
            }

            if (timeStampGameObj != null) timeStampGameObj.SetActive(true);
            isSeeking = true;

            var pos = transform.InverseTransformPoint(pointer.RayHitWorldPosition);
            currentTimeMarker.transform.localPosition = new Vector3(pos.x,
                currentTimeMarker.transform.localPosition.y, currentTimeMarker.transform.localPosition.z);

            UpdateSeek();
        }

        /// <summary>
        /// Inverse of the UpdateRange mapping: local x of -width/2 gives 0 and +width/2 gives 1.
        /// With width 400, x = 100 and duration 120000, percent is 0.75, so the hovered time is
        /// 90000 ms. The result is not clamped.
        /// </summary>
        private void UpdateSeek()
        {
            var percent = (currentTimeMarker.transform.localPosition.x +
                           rectTransform.rect.width / 2f) / rectTransform.rect.width;
            timestampHoveredMs = duration * percent;
            if (timestampText == null) return;
            timestampText.SetText(TimeSpan.FromMilliseconds(timestampHoveredMs).ToTimeString());
        }


        /// <summary>
        /// Publishes the last hovered timestamp, which is 0 if the pointer never hovered.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            // Moves the bar to the target at once instead of waiting for the player's next
            // UpdateRange.
            currentTime = timestampHoveredMs;
            UpdateRange(currentTime, duration);

            isSeeking = false;
            seekSubject.OnNext(timestampHoveredMs);

            // Seeking away from the live edge turns LIVE into REWINDED_LIVE.
            if (lastTimelineState == TimeLineState.LIVE)
            {
                timelineStateSubject.OnNext(TimeLineState.REWINDED_LIVE);
            }
        }

        /// <summary>
        /// Maps the content's live flag onto LIVE or VOD; a VOD push also hides the live dot.
        /// </summary>
        public void SetupTimeLine(bool isLive)
        {
            if (isLive)
            {
                timelineStateSubject.OnNext(TimeLineState.LIVE);
            }
            else
            {
                timelineStateSubject.OnNext(TimeLineState.VOD);
            }
        }
    }
}

/*
 * Drives a seek bar from ordinary screen pointer events. Callers push the playback position and
 * length in milliseconds through UpdateRange, which always moves the fill, the marker and the
 * labels. A press converts the screen point into a timestamp, and the click that follows publishes
 * it on Seek. A TimeLineState stream restyles the bar: the first content video's isLive flag picks
 * LIVE or VOD, a click during LIVE switches to REWINDED_LIVE, and the live dot switches back to
 * LIVE.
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
    public class ScreenTimeLine : MonoBehaviour, IMediaTimeLine, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
    {
        [SerializeField] private TextMeshProUGUI currentTimeText;
        [SerializeField] private TextMeshProUGUI durationText;
        [SerializeField] private Image currentTimeFill;
        [SerializeField] private GameObject currentTimeMarker;
        [SerializeField] private float currentTime;
        [SerializeField] private float duration;

        [SerializeField] private Color liveColor;
        [SerializeField] private Color nonLiveColor;
        [SerializeField] private Sprite liveDot;
        [SerializeField] private Sprite nonLiveDot;
        [SerializeField] private Button liveDotIndicator;

        [Inject] private readonly EnvironmentProvider environmentProvider;

        /// <summary>
        /// Set by OnPointerDown and read by the click that follows, so a new target needs a press
        /// before the click.
        /// </summary>
        private float timestampHoveredMs;

        private RectTransform rectTransform;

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
        /// Both values are milliseconds, and rectTransform must already be set by OnEnable. The
        /// marker x assumes a centred pivot: width 400 with 60000 of 120000 ms gives progress 0.5,
        /// which puts the marker at x = 0.
        /// </summary>
        public void UpdateRange(float currentTime, float duration)
        {
            this.currentTime = currentTime;
            this.duration = duration;

            // A duration of zero or less shows a full bar; a currentTime past duration is not
            // clamped.
            var progress = duration > 0 ? currentTime / duration : 1;
            var markerX = rectTransform.rect.width * progress - rectTransform.rect.width / 2f;

            currentTimeMarker.transform.localPosition = new Vector3(markerX, 0, 0);
            
            currentTimeFill.fillAmount = progress;
            currentTimeText.text = TimeSpan.FromMilliseconds(currentTime).ToTimeString();
            durationText.text = TimeSpan.FromMilliseconds(duration).ToTimeString();
        }

        public IObservable<float> Seek => seekSubject;

        private void OnEnable()
        {
            rectTransform = GetComponent<RectTransform>();
            
            timeMarker = currentTimeMarker.GetComponent<Image>();

            // Subscriptions end on disable, so each enable builds a fresh set without duplicates.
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
                    // The dot is not re-shown here. In this class only a click during LIVE pushes
                    // this state, and LIVE has already shown the dot.
                    case TimeLineState.REWINDED_LIVE:
                        durationText.gameObject.SetActive(false);
                        liveDotIndicator.GetComponent<Image>().SetSprite(nonLiveDot);
                        liveDotIndicator.interactable = true;
                        break;
                }
            });

            // The dot is clickable only in REWINDED_LIVE; clicking it pushes LIVE and publishes
            // nothing on Seek.
            liveDotIndicator.OnClickAsObservable().TakeUntilDisable(this).Subscribe(_ => { timelineStateSubject.OnNext(TimeLineState.LIVE); });

            // Only the first entry of Videos decides live or VOD. It is subscribed after the state
            // handler, so a value emitted on subscribe is still styled.
            environmentProvider.CurrentContentVideo.Where(x => x != null && x.Videos.FirstOrDefault() != null)
                .TakeUntilDisable(this)
                .Subscribe(video => { SetupTimeLine(video.Videos.FirstOrDefault().isLive); });

            // Draws from the serialized values before any new range arrives.
            UpdateRange(currentTime, duration);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // Tweens the height to 12 over half a second on hover; exit tweens it back to 8.
            rectTransform.DOSizeDelta(new Vector2(rectTransform.sizeDelta.x, 12), .5f);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            rectTransform.DOSizeDelta(new Vector2(rectTransform.sizeDelta.x, 8), .5f);
        }
        
        /// <summary>
        /// Publishes the timestamp computed by the preceding press and jumps the bar to it at once.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            currentTime = timestampHoveredMs;
            UpdateRange(currentTime, duration);
            
            seekSubject.OnNext(timestampHoveredMs);

            if (lastTimelineState == TimeLineState.LIVE)
            {
                timelineStateSubject.OnNext(TimeLineState.REWINDED_LIVE);
            }
        }
        
        /// <summary>
        /// Maps the press through the press camera into the bar's local space; if the point cannot
        /// be mapped, the previous target stays. With a centred pivot, width 400 and x = -100 give
        /// percent 0.25, so a 120000 ms duration yields 30000 ms. The result is not clamped.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, eventData.position, eventData.pressEventCamera, out var localPoint))
            {
                return;
            }

            var percent = (localPoint.x + rectTransform.rect.width / 2f) / rectTransform.rect.width;
            timestampHoveredMs = duration * percent;
        }

        /// <summary>
        /// Maps the live flag onto LIVE or VOD; a VOD push also hides the live dot.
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

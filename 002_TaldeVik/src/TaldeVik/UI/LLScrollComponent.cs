/*
 * Snaps a single-axis ScrollRect to its child elements and publishes the index it last settled on
 * in currentElement. InitializeSnapPoints turns each child's position into normalized start and
 * end positions. SwitchPageTo, SwitchPageBy and OnSwipe tween to one of those positions, the edge
 * buttons tween toward either end of the content, and SnapToClosest settles wherever scrolling
 * stopped. Every move first kills the running DOTween tween held in snapTween, and the completion
 * callback writes currentElement and restores the ScrollRect's enabled flag. Page switches do
 * nothing until snap points exist.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using TaldeVik.Services.VrInput;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UniRx;
using Object = System.Object;

namespace TaldeVik.UI
{
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(ScrollRect))]
    public class LLScrollComponent : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, 
        IPointerUpHandler, IScrollHandler, ISwipeHandler
    {
        [SerializeField] private EventTrigger scrollForwardButton;
        [SerializeField] private EventTrigger scrollBackwardButton;

        [SerializeField] private float snapTime = 0.5f;

        /// <summary>
        /// Page size for swipes and the page indicator; InitializeSnapPoints lowers it to the child
        /// count when there are fewer children.
        /// </summary>
        [SerializeField] public int elementsInOnePage = 1;
        

        /// <summary>
        /// Content units per second for edge scrolling: a full pass over the content takes its
        /// length divided by this.
        /// </summary>
        [SerializeField] private float scrollSpeed = 100;

        [SerializeField] private Ease scrollEase = DG.Tweening.Ease.Linear;
        
        private ScrollRect _scrollRect;
        
        protected RectTransform scrollRectTransform;


        /// <summary>
        /// Lazily caches the ScrollRect and this object's RectTransform, so scrollRectTransform is
        /// valid only after this getter has run once. Throws when both axes are enabled, because
        /// snap points are computed along one axis.
        /// </summary>
        protected ScrollRect scrollRect
        {
            get
            {
                if (_scrollRect == null)
                {
                    _scrollRect = GetComponent<ScrollRect>();
                    scrollRectTransform = GetComponent<RectTransform>();
                    if (scrollRect.horizontal && scrollRect.vertical)
                    {
                        throw new Exception("Cannot have vertical and horizontal snap scrolling together");
                    }
                }

                return _scrollRect;
            }
        }

        protected RectTransform contentContainer
        {
            get
            {
                return scrollRect.content;
            }
        }

        /// <summary>
        /// Each new move kills this tween without completing it, so an interrupted tween's
        /// OnComplete never updates currentElement.
        /// </summary>
        private Tween snapTween;
        
        private bool snapsToFront = true;

        /// <summary>
        /// Normalized scroll positions, one per child in child order, built by InitializeSnapPoints
        /// or handed to SetSnapPoints.
        /// </summary>
        private List<float> snapStartPoints = new List<float>();
        private List<float> snapEndPoints = new List<float>();

        public ReactiveProperty<int> currentElement = new ReactiveProperty<int>(0);

        /// <summary>
        /// Set by edge scrolling and by nonzero scroll deltas; SnapToClosest does nothing unless it
        /// is set, and StopSnap clears it.
        /// </summary>
        private bool isScrolling = false;
        private float scrollingDirection = 0;


        private const bool onlyScrollWhenPointing = true;
        
        private void Awake()
        {
            currentElement.Value = 0;
            
            // Entering either edge button also enables the ScrollRect through OnPointerEnter.
            InitializeButtons();
        }
        
        public bool horizontal
        {
            // True for a horizontal-only ScrollRect and for one with neither axis enabled; only
            // vertical-only counts as vertical.
            get { return scrollRect.horizontal || !scrollRect.vertical; }
        }


        protected List<float> snapPoints
        {
            get
            {
                // Start points place a child's leading edge at the viewport's leading edge; end
                // points place its far edge at the viewport's far edge.
                return !snapsToFront ? snapEndPoints : snapStartPoints;
            }
        }

        public bool IsScrolling
        {
            get { return isScrolling; }
        }
        
        private void InitializeButtons()
        {
            if (scrollForwardButton != null)
            {
                // The forward button scrolls toward the start of the content and the backward
                // button toward its end; leaving either one snaps to a snap point.
                EventTrigger.Entry pointerEnterStart = GetPointerEnterTriggerEntry(StartScrollingToStart);
                EventTrigger.Entry pointerExitStart = GetPointerExitTriggerEntry(StopScrollingToEdge);
                scrollForwardButton.triggers.Add(pointerEnterStart);
                scrollForwardButton.triggers.Add(pointerExitStart);
            }
            
            if (scrollBackwardButton != null)
            {
                EventTrigger.Entry pointerBackEnterEnd = GetPointerEnterTriggerEntry(StartScrollingToEnd);
                EventTrigger.Entry pointerBackwardExitEnd = GetPointerExitTriggerEntry(StopScrollingToEdge);
                scrollBackwardButton.triggers.Add(pointerBackEnterEnd);
                scrollBackwardButton.triggers.Add(pointerBackwardExitEnd);
            }
        }
        
        private EventTrigger.Entry GetPointerExitTriggerEntry(Action action)
        {
            EventTrigger.Entry pointerExit = new EventTrigger.Entry {eventID = EventTriggerType.PointerExit};
            pointerExit.callback.AddListener(data => { action(); });
            return pointerExit;
        }
        
        private EventTrigger.Entry GetPointerEnterTriggerEntry(Action action)
        {
            EventTrigger.Entry pointerEnter = new EventTrigger.Entry();
            pointerEnter.eventID = EventTriggerType.PointerEnter;
            // Runs this component's OnPointerEnter before the action, so the ScrollRect is
            // switched on when a button is entered.
            pointerEnter.callback.AddListener(data =>
            {
                OnPointerEnter((PointerEventData) data);
                action();
            });
            return pointerEnter;
        }

        /// <summary>
        /// The lists are kept by reference, so later changes the caller makes to them change the
        /// snap targets.
        /// </summary>
        protected void SetSnapPoints(List<float> startPoints, List<float> endPoints)
        {
            snapStartPoints = startPoints;
            snapEndPoints = endPoints;
        }
        
        
         protected void InitializeSnapPoints()
        {
            List<float> startPoints = new List<float>();
            List<float> endPoints = new List<float>();

            // Rebuilds the layout first, so the child positions and sizes read below match the
            // current content.
            LayoutRebuilder.ForceRebuildLayoutImmediate(contentContainer);
            int childCount = contentContainer.childCount;
            if(childCount <1)
                throw new Exception("Need at least one child for snapping to work");
            
            if (childCount < elementsInOnePage)
                elementsInOnePage = childCount;
            
            float contentSize = horizontal ? contentContainer.sizeDelta.x : contentContainer.sizeDelta.y;
            float scrollSize = horizontal ? scrollRectTransform.sizeDelta.x : scrollRectTransform.sizeDelta.y;
            
            // Scrollable distance: content length minus viewport length when the content
            // overflows, otherwise the content length itself.
            float normalizationFactor = contentSize > scrollSize ? (contentSize - scrollSize) : contentSize ;

            for (int i = 0; i < childCount; i++)
            {
                RectTransform child = (RectTransform) contentContainer.GetChild(i);
                // Negating y turns a position below the content's top into a positive offset,
                // matching the horizontal case.
                float startPoint = horizontal ? child.anchoredPosition.x : -child.anchoredPosition.y;
                float endPoint = startPoint + (horizontal ? child.sizeDelta.x : child.sizeDelta.y);

                
                // Example: content 1000, viewport 400, factor 600; a child at 300 gives 0.5.
                // Vertical values are flipped because a vertical normalized position of 1 is the
                // top.
                float normalizedStart = Mathf.Clamp(startPoint / normalizationFactor,0,1);
                startPoints.Add(horizontal ? normalizedStart : 1 - normalizedStart);
                
                
                // Offset that puts the child's far edge at the viewport's far edge: a child at 300
                // with width 200 ends at 500, giving (500 - 400) / 600 ≈ 0.167. The value clamps
                // to 0 when the child already fits in the first viewport.
                float normalizedEndPoint = (endPoint - scrollSize);
                float endSnapPoint = Mathf.Clamp(normalizedEndPoint / normalizationFactor, 0, 1);
                endPoints.Add(horizontal ? endSnapPoint : 1 - endSnapPoint);
            }     
            
            SetSnapPoints(startPoints,endPoints);
        }
        

        public void StartScrollingToEnd()
        {
            ScrollToEdge(false);
        }

        public void StartScrollingToStart()
        {
            ScrollToEdge(true);
        }

        /// <summary>
        /// Acts only while isScrolling is set, which ScrollToEdge does.
        /// </summary>
        public void StopScrollingToEdge()
        {
            SnapToClosest();
        }

        private void ScrollToEdge(bool isGoingBack)
        {
            // The duration scales with the content length, so edge scrolling moves at scrollSpeed
            // whatever the content size.
            var width =  horizontal ? scrollRect.content.rect.width : scrollRect.content.rect.height;
            // The prior enabled state is captured and restored on completion; meanwhile the
            // ScrollRect is forced on.
            bool enabledScroll = scrollRect.enabled;
            scrollRect.enabled = true;
            isScrolling = true;

            float time = width / scrollSpeed;
            // Going back targets 0 horizontally (left) but 1 vertically (top); going forward
            // targets the opposite.
            float pos = isGoingBack == horizontal ? 0 : 1;
            // Count is one past the last index; OnCompleteScroll lowers it to the last index when
            // it reaches ChildCount.
            var finalElement = isGoingBack ? 0 : snapPoints.Count;
            float currentPosition = horizontal ? scrollRect.horizontalNormalizedPosition : scrollRect.verticalNormalizedPosition;
            // The remaining normalized distance scales the full-pass time: content 1000 at speed
            // 100 gives 10 s for a full pass, so a move from 0.3 to 1 lasts 0.7 × 10 = 7 s.
            float newPos = Mathf.Abs(pos - currentPosition);
            if (snapTween != null)
                snapTween.Kill(false);

            if (horizontal)
            {
                snapTween = scrollRect.DOHorizontalNormalizedPos(pos, newPos * time).SetEase(scrollEase).OnComplete(()=> OnCompleteScroll(finalElement,enabledScroll));
            }
            else
            {
                snapTween = scrollRect.DOVerticalNormalizedPos(pos,newPos * time).SetEase(scrollEase).OnComplete(()=> OnCompleteScroll(finalElement,enabledScroll));
            }
        }

        
        /// <summary>
        /// Element count used by OnCompleteScroll and the page indicator; subclasses may override
        /// it.
        /// </summary>
        public virtual int ChildCount()
        {
            return contentContainer.childCount;
        }

        /// <summary>
        /// Clamps before publishing: a negative index becomes 0, and an index at or past ChildCount
        /// is lowered by exactly one, so Count becomes Count - 1.
        /// </summary>
        private void OnCompleteScroll(int finalElement, bool enabledScroll = true)
        {
            int newElement = finalElement;
            if (finalElement < 0)
                newElement = 0;
            else if (finalElement >= ChildCount())
                newElement = finalElement - 1;
            currentElement.Value = (newElement);
            scrollRect.enabled = (enabledScroll);
        }

        private void SwitchToPosition(float pos, int index, bool immediate = false)
        {
            var scrollEnabled = scrollRect.enabled;

            if (snapTween != null)
                snapTween.Kill(false);
            // Immediate moves rebuild the layout so the position applies to the current content
            // size, then complete at once with no tween.
            if (immediate)
            {
                LayoutRebuilder.ForceRebuildLayoutImmediate(contentContainer);
                if (horizontal)
                {
                    scrollRect.horizontalNormalizedPosition = pos;
                }
                else
                {
                    scrollRect.verticalNormalizedPosition = pos;
                }
                OnCompleteScroll(index,scrollEnabled);
            }
            else
            {
                // Animated snaps last snapTime whatever the distance, and keep the ScrollRect
                // enabled until they complete.
                scrollRect.enabled = true;

                if (horizontal)
                {
                    snapTween = scrollRect.DOHorizontalNormalizedPos(pos, snapTime).SetEase(Ease.InOutSine).OnComplete(()=> OnCompleteScroll(index,scrollEnabled));
                }
                else
                {
                    snapTween = scrollRect.DOVerticalNormalizedPos(pos, snapTime).SetEase(Ease.InOutSine).OnComplete(()=> OnCompleteScroll(index,scrollEnabled));
                }
            }
        }

        public void SwitchPageTo(int n, bool immediate = false)
        {
            // Out-of-range indices are ignored, which includes every index while no snap points
            // are set.
            if(n < 0 || n >= snapPoints.Count)
                return;
            if (snapTween != null)
                snapTween.Kill(false);
            SwitchToPosition(snapPoints[n], n, immediate);
        }
        
        public void SwitchPageBy(int n)
        {
            // Measured from the last published element, not the live position. A target past
            // either end is ignored rather than clamped: with 5 points, current 4 and n = 1, the
            // target is 5 and nothing moves.
            int targetPage = (currentElement.Value) + n;
            SwitchPageTo(targetPage);
        }

        protected void SnapToClosest()
        {
            // Without a preceding edge scroll or wheel scroll, a pointer up leaves the position as
            // it is.
            if (!isScrolling)
            {
                return;
            }
            StopSnap();
            
            float normalizedPosition = horizontal ? scrollRect.normalizedPosition.x : scrollRect.normalizedPosition.y;
            // ClosestIndex chooses the snap point from the current normalized position along the
            // scroll axis.
            int index = snapPoints.ClosestIndex(normalizedPosition);
            SwitchToPosition(snapPoints[index],index);
        }


        private void StopSnap()
        {
            if (snapTween != null)
                snapTween.Kill(false);
            // Clearing the flag keeps a later pointer up or button exit from snapping again until
            // new scrolling starts.
            isScrolling = false;
        }


        public void OnSwipe(VrEventData eventData)
        {
            // Only swipes along the scroll axis move: Right and Up go forward by
            // elementsInOnePage, Left and Down go back, and cross-axis swipes leave dir at 0.
            int dir = 0;
            switch (eventData.SwipeDirection)
            {
                case SwipeDirection.Right:
                    dir=!horizontal? 0 : elementsInOnePage;
                    break;
                case SwipeDirection.Left:
                    dir=!horizontal? 0 : -elementsInOnePage;
                    break;
                case SwipeDirection.None:
                    break;
                case SwipeDirection.Up:
                    dir=!horizontal? elementsInOnePage: 0;
                    break;
                case SwipeDirection.Down:
                    dir=!horizontal? -elementsInOnePage : 0 ;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            if(dir!=0)
                SwitchPageBy(dir);
        }



        public void OnScroll(PointerEventData eventData)
        {
            if (scrollRect.enabled)
            {
                // Any nonzero delta along the axis marks scrolling, so the next pointer up snaps.
                scrollingDirection = horizontal ? eventData.scrollDelta.x : eventData.scrollDelta.y;
                isScrolling = Mathf.Abs(scrollingDirection) > 0;
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // Stops a running snap tween so it no longer moves the content under the pointer.
            StopSnap();
            scrollingDirection = 0;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (scrollRect.enabled)
            {
                SnapToClosest();
                scrollingDirection = 0;
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // The ScrollRect handles wheel and drag input only while the pointer is over this
            // object; pointer exit turns it off again.
            scrollRect.enabled =true;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            scrollRect.enabled =false;
        }
    }
}

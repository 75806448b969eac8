using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TaldeVik.UI
{
	[RequireComponent(typeof(RectTransform))]
	[RequireComponent(typeof(ScrollRect))]
	public class SnappingScroll : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IScrollHandler, IPointerEnterHandler, IPointerExitHandler
	{
		private RectTransform scrollRectTransform;
		private ScrollRect _scrollRect;

		private List<float> snapStartPoints = new List<float>();
		private List<float> snapEndPoints = new List<float>();

		private bool snapsToFront = true;
		private Tween snapTween;

		private bool pointerDown;
		private bool isScrolling;
		private float startPosition;
		private int currentElement;

		[SerializeField]
		private Button upButton;

		[SerializeField]
		private Button downButton;

		private const float BUTTON_HIDE_BUFFER = .01f;

		#region serialized values

		[SerializeField]
		private int _elementsInOnePage = 1;

		[SerializeField]
		private float _snapSpeed;

		[SerializeField]
		private float _smoothScrollSpeed;

		[SerializeField]
		private bool onlyScrollWhenPointing = true;

		[SerializeField]
		private bool swipeEnabled = true;

		[SerializeField]
		private float swipeSpeedThreshold = 100;

		[SerializeField]
		private Ease snapEase = Ease.Linear;

		[SerializeField]
		private Ease smoothScrollEase = Ease.Linear;

		#endregion serialized values

		private ScrollRect scrollRect
		{
			get
			{
				if (_scrollRect == null)
				{
					_scrollRect = GetComponent<ScrollRect>();

					if (_scrollRect.horizontal == true && scrollRect.vertical == true)
					{
						throw new Exception("Cannot have vertical and horizontal snap scrolling together");
					}

					scrollRectTransform = GetComponent<RectTransform>();
				}
				return _scrollRect;
			}
		}

		protected RectTransform contentContainer
		{
			get { return scrollRect.content; }
		}

		/// <summary>
		/// default to horizontal if neither is set
		/// as Vertical = false and Horizontal = false indicates
		/// Vertical = true and Horizontal = true internally
		/// </summary>
		private bool horizontal
		{
			get { return scrollRect.horizontal || !scrollRect.vertical; }
		}

		private float contentSize
		{
			get { return horizontal ? contentContainer.rect.width : contentContainer.rect.height; }
		}

		private float scrollSize
		{
			get { return horizontal ? scrollRectTransform.rect.width : scrollRectTransform.rect.height; }
		}

		/// <summary>
		/// value by which the content can move from start to end
		/// result is the content size if content is smaller than scrollsize
		/// </summary>
		private float correctedScrollSize
		{
			get { return contentSize > scrollSize ? contentSize - scrollSize : contentSize; }
		}

		private int childCount
		{
			get { return contentContainer.childCount; }
		}

		private float scrollPosition
		{
			get { return horizontal ? contentContainer.localPosition.x : contentContainer.localPosition.y; }
		}

		private float scrollNormalizedPosition
		{
			get { return horizontal ? scrollRect.normalizedPosition.x : scrollRect.normalizedPosition.y; }
		}

		private float scrollVelocity
		{
			get { return horizontal ? scrollRect.velocity.x : scrollRect.velocity.y; }
		}

		/// <summary>
		/// only return list with actual snapping points
		/// </summary>
		private List<float> snapPoints
		{
			get { return snapsToFront ? snapStartPoints : snapEndPoints; }
		}

		private int elementsInOnePage
		{
			get { return Mathf.Clamp(_elementsInOnePage, 1, Mathf.Max(1, childCount)); }
		}

		private float snapSpeed
		{
			get { return Mathf.Clamp(_snapSpeed, .1f, float.MaxValue); }
		}

		private float smoothScrollSpeed
		{
			get { return Mathf.Clamp(_smoothScrollSpeed, .1f, float.MaxValue); }
		}

		/// <summary>
		/// set properties that depend on serialized fields being set
		/// </summary>
		private void Start()
		{
			if (childCount > 0)
			{
				CalculateSnapPoints();
			}

			InitializeButtons();
		}

		private void InitializeButtons()
		{
			//only do stuff if buttons are defined
			if (upButton != null && downButton != null)
			{
				upButton.OnPointerEnterAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
				{
					ScrollToEdge(true);
				});

				upButton.OnPointerExitAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
				{
					SnapToClosest();
				});

				downButton.OnPointerEnterAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
				{
					ScrollToEdge(false);
				});

				downButton.OnPointerExitAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
				{
					SnapToClosest();
				});

				//up button visibility
				ScrollPositionAsObservable()
					.TakeUntilDestroy(this)
					.Select(scrollPos => scrollPos <= (1 - BUTTON_HIDE_BUFFER))
					.Subscribe(show =>
					{
						upButton.gameObject.SetActive(show);
					});

				//down button visibility
				ScrollPositionAsObservable()
					.TakeUntilDestroy(this)
					.Select(scrollPos => scrollPos >= (0 + BUTTON_HIDE_BUFFER))
					.Subscribe(show =>
					{
						downButton.gameObject.SetActive(show);
					});
			}
		}

		public IObservable<float> ScrollPositionAsObservable()
		{
			return scrollRect.onValueChanged.AsObservable().Select(
				pos => scrollRect.horizontal ? pos.x : pos.y
			);
		}

		/// <summary>
		/// adding elements works like pushing existing ones to the back
		/// </summary>
		private void AddElementToScroll(IScrollElement element)
		{
			//adjust scroll position
			if (childCount > 0)
			{
				StopSnap();

				//unused normalized scroll size per item
				Vector2 scrollOffset = scrollRect.normalizedPosition * (1f / childCount);

				//limit offset to one direction
				Vector2 direction = (!scrollRect.horizontal) ? Vector2.up * scrollOffset.y : Vector2.right * scrollOffset.x;
				scrollRect.normalizedPosition = scrollRect.normalizedPosition + direction;
			}

			element.RectTransform.SetParent(contentContainer, false);

		}

		/// <summary>
		/// reset scroll position
		/// </summary>
		public void ResetScrollPosition()
		{
			StopSnap();
			scrollRect.normalizedPosition = Vector2.up;
		}

		/// <summary>
		/// adds one element and recalculates snap points
		/// </summary>
		public void AddElement(IScrollElement element)
		{
			AddElementToScroll(element);

			CalculateSnapPoints();
		}

		/// <summary>
		/// add multiple elements and recalculates afterwards
		/// </summary>
		public void AddElements(List<IScrollElement> elements)
		{
			elements.ForEach(AddElementToScroll);

			CalculateSnapPoints();
		}

		/// <summary>
		/// loop through children of container, return the scroll element of each
		/// </summary>
		public IEnumerable<IScrollElement> ReleaseAllElements()
		{
			for (int i = 0; i < childCount; i++)
			{
				Transform child = contentContainer.GetChild(i);
				yield return child.GetComponent<IScrollElement>();
			}
		}

		public IScrollElement ReleaseElement(int index)
		{
			if (index < childCount)
			{
				Transform child = contentContainer.GetChild(index);

				return child.GetComponent<IScrollElement>();
			}

			return null;
		}

		public IEnumerable<IScrollElement> ResetCountTo(int count)
		{
			if (count < childCount)
			{
				for (int i = count; i < childCount; i++)
				{
					yield return ReleaseElement(i);
				}
			}
		}

		/// <summary>
		/// scrolls to first or last element
		/// </summary>
		public void ScrollToEdge(bool start)
		{
			if (snapPoints.Count < 1)
			{
				//skip incase nothing is there
				return;
			}

			int elementToScrollTo = start ? 0 : childCount - 1;

			SwitchToPosition(snapPoints[elementToScrollTo], elementToScrollTo, smoothScrollSpeed, smoothScrollEase);
		}

		private void CalculateSnapPoints()
		{
			List<float> newStartSnapPoints = new List<float>();
			List<float> newEndSnapPoints = new List<float>();

			LayoutRebuilder.ForceRebuildLayoutImmediate(contentContainer);

			int childCount = contentContainer.childCount;
			if (childCount < 1)
			{
				throw new Exception("Need at least one child for snapping to work");
			}

			float sSize = scrollSize;
			float cScrollSize = correctedScrollSize;

			for (int i = 0; i < childCount; i++)
			{
				RectTransform child = (RectTransform)contentContainer.GetChild(i);

				float childStart = horizontal ? child.anchoredPosition.x : -child.anchoredPosition.y;
				float childEnd = childStart + (horizontal ? child.sizeDelta.x : child.sizeDelta.y);

				float snapPosition = Mathf.Clamp(childStart / cScrollSize, 0, 1);

				//make sure, first element has 0 in both directions
				snapPosition = horizontal ? snapPosition : 1 - snapPosition;

				newStartSnapPoints.Add(snapPosition);

				float snapPositionEnd = childEnd - sSize;

				float snapPositionEndClamped = Mathf.Clamp(snapPositionEnd / cScrollSize, 0, 1);

				//make sure, last element aligns with bottom in vertical scroll
				snapPositionEndClamped = horizontal ? snapPositionEndClamped : 1 - snapPositionEndClamped;

				newEndSnapPoints.Add(snapPositionEndClamped);
			}

			SetSnapPoints(newStartSnapPoints, newEndSnapPoints);
		}

		/// <summary>
		/// sets snapping
		/// </summary>
		private void SetSnapPoints(List<float> startPoints, List<float> endPoints)
		{
			snapStartPoints = startPoints;
			snapEndPoints = endPoints;
		}

		public void SnapToClosest()
		{
			StopSnap();

			int closestElement = snapPoints.ClosestIndex(scrollNormalizedPosition);

			SwitchToPosition(snapPoints[closestElement], closestElement, snapSpeed, snapEase);
		}

		/// <summary>
		/// stops current scrolling animation
		/// </summary>
		private void StopSnap()
		{
			if (snapTween != null)
			{
				snapTween.Kill();
			}
		}

		/// <summary>
		/// scroll to the specified position normalized between 0 and 1according to set direction
		/// </summary>
		private void SwitchToPosition(float pos, int index, float speed, Ease ease)
		{
			if (speed < float.Epsilon)
			{
				throw new Exception("Scrolling speed cannot be zero");
			}

			//require index inside array elements
			if (index > childCount - 1)
			{
				index = childCount - 1;
			}
			else if (index < 0)
			{
				index = 0;
			}

			//turn on srollrect
			bool oldScrollState = scrollRect.enabled;
			scrollRect.enabled = true;

			float currentPosition = horizontal ? scrollRect.normalizedPosition.x : scrollRect.normalizedPosition.y;

			float difference = pos - currentPosition;

			float absoluteDifference = Mathf.Abs(difference);

			if (absoluteDifference > 0)
			{
				float distance = absoluteDifference * correctedScrollSize;

				//scrollSpeed indicates time taken for 1 screen length
				float time = distance / speed;

				Tweener tween = !horizontal ? scrollRect.DOVerticalNormalizedPos(pos, time) : scrollRect.DOHorizontalNormalizedPos(pos, time);

				snapTween = tween.SetEase(ease).OnComplete(() => OnCompleteScroll(index, oldScrollState));
			}
		}

		private void OnCompleteScroll(int index, bool oldScrollState)
		{
			//reset original value of scroglrect
			scrollRect.enabled = oldScrollState;
			currentElement = index;
		}

		/// <summary>
		/// scroll to next element based on current position
		/// </summary>
		/// <param name="n">changes page with respect to current page</param>
		public void SwitchPageBy(int n)
		{
			int newPage = currentElement + n;
			SwitchPageTo(newPage);
		}

		/// <summary>
		/// scroll to a page number in scroll with respect to total number of pages
		/// </summary>
		/// <param name="n">scroll to this page</param>
		public void SwitchPageTo(int n)
		{
			//abort too low or too high pages
			if (n < 0 || n >= snapPoints.Count)
			{
				return;
			}

			if (snapTween != null)
			{
				snapTween.Kill();
			}

			SwitchToPosition(snapPoints[n], n, snapSpeed, smoothScrollEase);
		}

		#region IPointerEnter/ExitHandler
		/// <summary>
		/// enable scrollrect when pointer in over area and set flag
		/// </summary>
		public void OnPointerEnter(PointerEventData eventData)
		{
			if (onlyScrollWhenPointing)
			{
				scrollRect.enabled = true;
			}
		}

		/// <summary>
		/// disable scrollrect when poitner left area
		/// </summary>
		public void OnPointerExit(PointerEventData eventData)
		{
			if (onlyScrollWhenPointing)
			{
				scrollRect.enabled = false;
			}
		}
		#endregion

		#region IPointer Down and Up

		public void OnPointerDown(PointerEventData eventData)
		{
			pointerDown = true;
			StopSnap();

			startPosition = scrollPosition;
		}

		public void OnScroll(PointerEventData eventData)
		{
			isScrolling = true;
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			pointerDown = false;

			//only start swipe if threshold reached
			if (swipeEnabled && Mathf.Abs(scrollVelocity) > swipeSpeedThreshold)
			{
				//start switching pages
				int direction = elementsInOnePage;

				if (horizontal ? startPosition - scrollPosition < 0 : startPosition - scrollPosition > 0)
				{
					direction *= -1;
				}

				StopSnap();

				//stop original snap back
				scrollRect.velocity = Vector2.zero;
				SwitchPageBy(direction);
			}
			else
			{
				SnapToClosest();
			}
		}

		#endregion
	}

}

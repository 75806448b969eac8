/*
 * Scrolls a vertical ScrollRect while the pointer hovers over an up or down button, speeding up
 * smoothly to a maximum per-frame speed. Hover events only set flags through Scroll and
 * StopScrolling. A persistent coroutine started in Start reads those flags every frame and moves
 * the content. It also refreshes which buttons are interactable, based on content height against
 * its parent and on the normalized position.
 */
using TaldeVik;
using System.Collections;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

namespace TaldeVik.UI
{

	public class VRScrollRect : Coroutiner
	{
		[SerializeField]
		private ScrollRect ourScrollRect;

		[SerializeField]
		private Button scrollUpButton;

		[SerializeField]
		private Button scrollDownButton;

		[SerializeField]
		private float scrollMaxSpeed = 0.333f;

		[SerializeField]
		private float timeTillMaxSpeed = 2;

		[SerializeField]
		private GameObject upButtonFadeEffect;

		[SerializeField]
		private GameObject downButtonFadeEffect;

		private bool scrolling;
		private float startScrollTime;
		private bool isScrollUp;
		private bool stopCoroutine;

		private void Start()
		{
			scrollUpButton.OnPointerEnterAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
			{
				ScrollUp();
			});

			scrollDownButton.OnPointerEnterAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
			{
				ScrollDown();
			});

			scrollUpButton.OnPointerExitAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
			{
				StopScrolling();
			});

			scrollDownButton.OnPointerExitAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
			{
				StopScrolling();
			});

			StartPersistentCoroutine(ProcessScrollCouroutine());
			UpdateScrollingButtons();
		}

		private void OnDestroy()
		{
			// The coroutine checks this flag only inside its scrolling branch, where it ends with
			// yield break.
			stopCoroutine = true;
		}

		public void ScrollUp()
		{
			Scroll(true);
		}

		public void ScrollDown()
		{
			Scroll(false);
		}

		public void StopScrolling()
		{
			scrolling = false;
		}

		public void UpdateScrollingButtons()
		{
			//if the content height is the size or less then free scrolling, make sure both buttons are off and return
			if (ourScrollRect.content.rect.height <= ourScrollRect.content.transform.parent.GetComponent<RectTransform>().rect.height)
			{
				ToggleScrollButton(true, false);
				ToggleScrollButton(false, false);
			}
			else
			{
				ToggleScrollButton(true, true);
				ToggleScrollButton(false, true);
			}

			//max scroll has been reached, disable down button
			if (ourScrollRect.verticalNormalizedPosition <= 0)
			{
				ToggleScrollButton(false, false);
			}

			//top has been reached, disable up button
			if (ourScrollRect.verticalNormalizedPosition >= 1)
			{
				ToggleScrollButton(true, false);
			}
		}

		public void SetScrollRectPosition(float newPos)
		{
			// 0 is the bottom and 1 is the top, matching how UpdateScrollingButtons reads the
			// position.
			ourScrollRect.verticalNormalizedPosition = newPos;
		}

		private void ToggleScrollButton(bool isUpButton, bool active)
		{
			if (isUpButton)
			{
				scrollUpButton.interactable = active;

				if (upButtonFadeEffect != null)
				{
					upButtonFadeEffect.SetActive(active);
				}
			}
			else
			{
				scrollDownButton.interactable = active;

				if (downButtonFadeEffect != null)
				{
					downButtonFadeEffect.SetActive(active);
				}
			}
		}

		private void Scroll(bool scrollUp)
		{
			// Only the first hover of a scroll starts the acceleration timer. While scrolling is
			// already on, a new hover just changes direction without restarting the acceleration.
			if (!scrolling)
			{
				if(scrollUp)
				{
					// A non-interactable button, because its edge is reached or the content fits,
					// stops a new scroll from starting in that direction.
					if(!scrollUpButton.IsInteractable())
					{
						return;
					}
				}
				else
				{
					if (!scrollDownButton.IsInteractable())
					{
						return;
					}
				}

				scrolling = true;
				startScrollTime = Time.realtimeSinceStartup;
			}
			isScrollUp = scrollUp;
		}

		/// <summary>
		/// coroutine to check current scroll status and translate the scroll rect if scrolling
		/// </summary>
		private IEnumerator ProcessScrollCouroutine()
		{
			while (true)
			{
				if (scrolling)
				{
					//smothstep on the timestamp of the start of scrolling (More elegant acceleration)
					float speed = Mathf.SmoothStep(0, scrollMaxSpeed, (Time.realtimeSinceStartup - startScrollTime) / timeTillMaxSpeed);

					// SmoothStep clamps the elapsed fraction to 0..1. With the defaults 0.333 and
					// 2, the speed is 0.1665 at 1 s and stays 0.333 per frame from 2 s on.
					// Scrolling up negates it, so the content moves down.
					if (isScrollUp)
					{
						speed = -speed;
					}

					//translates each frame
					ourScrollRect.content.transform.Translate(new Vector3(0, speed));

					if (!scrollUpButton.gameObject.activeSelf)
					{
						ToggleScrollButton(true, true);
					}

					if (!scrollDownButton.gameObject.activeSelf)
					{
						ToggleScrollButton(false, true);
					}

					// Refreshing after the move disables a button as soon as its edge is reached.
					// Scroll then refuses that direction once the current scroll stops.
					UpdateScrollingButtons();
					if (stopCoroutine)
					{
						yield break;
					}
				}
				else
				{
					UpdateScrollingButtons();
				}

				yield return null;
			}


		}
	}
}

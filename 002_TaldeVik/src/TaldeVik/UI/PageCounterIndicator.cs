/*
 * Shows one indicator image per page and highlights the current one by setting the Animator bool
 * "isOn". SetupPageCounter works out the page count, reuses pooled images before cloning the
 * template, and spreads them evenly across the template parent's width. It hides all counters when
 * there are fewer than two pages. ChangePage moves the highlight, FlipPage builds step callbacks
 * that wrap around, and OnEnable reapplies the current page.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TaldeVik.UI
{
	public class PageCounterIndicator : MonoBehaviour
	{

		[SerializeField]
		private Image pageCounterTemplate;
		
		private int curPageNumber = -1;

		private int totalPageNumber = -1;


		private List<Image> pageCounters = new List<Image>();
		/// <summary>
		/// Pool of counters from earlier setups, reused before any new clone is made.
		/// </summary>
		private LinkedList<Image> unusedPageCounters = new LinkedList<Image>();


		private static readonly int CounterOnHash = Animator.StringToHash("isOn");
		private static readonly int IdleAnimState = Animator.StringToHash("GenericIdle");
		private static readonly int CounterOnAnimState = Animator.StringToHash("pageOn");


		public int CurPageNumber {
			get { return curPageNumber; }
		}

		/// <summary>
		/// An index outside the counters leaves all state unchanged and returns false; otherwise
		/// every other counter is turned off first, so only the chosen one stays on.
		/// </summary>
		public bool ChangePage (int index)
		{
			if (index < 0 || index >= pageCounters.Count)
			{
				return false;
			}
			for (int i = 0; i < pageCounters.Count; i++)
			{
				if (i != index)
				{
					pageCounters[i].GetComponent<Animator>().SetBool(PageCounterIndicator.CounterOnHash, false);
				}
			}
			curPageNumber = index;
			pageCounters[curPageNumber].GetComponent<Animator>().SetBool(PageCounterIndicator.CounterOnHash, true);
			return true;
		}

		/// <summary>
		/// The returned delegate reads curPageNumber when it runs, not when it is created. Stepping
		/// past the last page goes to 0, and stepping back from 0 goes to the last page.
		/// </summary>
		public System.Action FlipPage (bool next)
		{
			return delegate
			{
				if (pageCounters.Count > 0)
				{
					int idx = curPageNumber;
					if (next)
					{
						idx++;
					}
					else
					{
						idx--;
					}
					if (idx < 0)
					{
						idx = pageCounters.Count - 1;
					}
					else if (idx >= pageCounters.Count)
					{
						idx = 0;
					}
					ChangePage(idx);
				}
			};
		}


		public void SetupPageCounter (int numObjects, int itemsPerPage)
		{
			if (numObjects > 0 && itemsPerPage > 0)
			{
				// Ceiling division, for example 10 objects at 4 per page gives 2 with remainder 2,
				// so 3 pages.
				totalPageNumber = numObjects/itemsPerPage;
				if (numObjects%itemsPerPage > 0)
				{
					totalPageNumber++;
				}

				if (totalPageNumber > 1)
				{
					foreach (Image pageCounter in pageCounters)
					{
						unusedPageCounters.AddLast(pageCounter);
					}
					pageCounters.Clear();

					for (int i = 0; i < totalPageNumber; i++)
					{
						GameObject item = null;
						if (unusedPageCounters.Count == 0)
						{
							item = Object.Instantiate(pageCounterTemplate.gameObject);                                                                                // new entry
						}
						else
						{
							item = unusedPageCounters.Last.Value.gameObject;
							unusedPageCounters.RemoveLast();
							// A normalized time of 1 jumps a reused counter to the end of its idle
							// state.
							item.GetComponent<Animator>().Play(IdleAnimState, 0, 1f);
						}
						if (item != null)
						{
							item.gameObject.SetActiveSafely(true);
							pageCounters.Add(item.GetComponent<Image>());
						}
						item.transform.SetParent(pageCounterTemplate.transform.parent);
						item.transform.localPosition = Vector3.zero;
						item.transform.localRotation = Quaternion.identity;
					}

					foreach (Image pageCounter in unusedPageCounters)
					{
						pageCounter.gameObject.SetActiveSafely(false);                                                                  // hide the unused page counters
					}

					Vector2 parentSizeDelta = pageCounterTemplate.transform.parent.GetComponent<RectTransform>().sizeDelta;
					// Counters are centred on x = 0. With width 300 and 3 pages they sit at -100,
					// 0 and 100. With 4 pages of width 75 they sit at -112.5, -37.5, 37.5 and
					// 112.5.
					float counterWidth = parentSizeDelta.x/totalPageNumber;
					float firstAnchorPos;
					if (totalPageNumber%2 > 0)
					{
						firstAnchorPos = -counterWidth*Mathf.Floor(totalPageNumber/2);                            // odd number of pages, the middle counter will be at the center
					}
					else
					{
						firstAnchorPos = -counterWidth*(totalPageNumber/2);                                                 // even number of pages, the middle counters will split the color bar in half
						firstAnchorPos += counterWidth/2f;
					}
					for (int i = 0; i < totalPageNumber; i++)
					{
						pageCounters[i].rectTransform.anchoredPosition = new Vector2(firstAnchorPos + i*counterWidth, pageCounters[i].rectTransform.anchoredPosition.y);
					}

					// The previous page is kept when it is still in range; otherwise it resets to
					// the first page.
					if (curPageNumber < 0 || curPageNumber >= totalPageNumber)
					{
						curPageNumber = 0;
					}

					var counter = pageCounters[curPageNumber].GetComponent<Animator>();
					counter.Play(CounterOnAnimState, 0, 1f);
				}
			}

			if (numObjects <= 0 || totalPageNumber <= 1)
			{
				foreach (Image pageCounter in pageCounters)
				{
					unusedPageCounters.AddLast(pageCounter);
					pageCounter.gameObject.SetActiveSafely(false);
				}
				pageCounters.Clear();
			}

			pageCounterTemplate.gameObject.SetActiveSafely(false);
		}


		private void OnEnable ()
		{
			// Skips the initial -1 and any page left out of range by a smaller setup.
			if(curPageNumber >=0 && curPageNumber < totalPageNumber)
				ChangePage(curPageNumber);
		}
	}
}

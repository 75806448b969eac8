/*
 * Pages through a data source using a fixed set of visible slots. Each page starts at currIndex
 * and covers one slot per list item. Init wires the prev and next buttons so that a click starts
 * two coroutines side by side: playScrollAnim, which runs staggered two-phase animator triggers on
 * every slot, and ScrollTo, which moves currIndex, shows only the buttons that have a page to
 * reach, and refills each slot once its VirtualizedListItemController reports ReadyForUpdate.
 * Buttons are locked while the triggers are issued, and the Started and Finished scrolling flags
 * track the whole run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class VirtualizedList : Coroutiner
{
    // animator's hash ids
    static int isSelected = Animator.StringToHash("isSelected");
    static int listScrollNext = Animator.StringToHash("scrollNext");
    static int listScrollPrev = Animator.StringToHash("scrollPrev");
    static int listScrollNextP2 = Animator.StringToHash("scrollNextP2"); // second phase of scroll animation
    static int listScrollPrevP2 = Animator.StringToHash("scrollPrevP2"); // second phase of scroll animation

    /// <summary>
    /// A visible slot; contentContainer is shown only while the slot has a data item to display.
    /// </summary>
    [System.Serializable]
    public abstract class IListItem
    {
        public GameObject contentContainer;

        public abstract GameObject GetRootObject();
        public abstract void PreScrollAnim();
        public abstract void PostScrollAnim();
    }

    /// <summary>
    /// One data entry, which fills whichever slot it is handed through Activate.
    /// </summary>
    [System.Serializable]
    public abstract class IDataSourceItem
    {
        public abstract void Activate(VirtualizedList.IListItem listItem);
    }

    [System.Serializable]
    struct ScrollButton
    {
        public GameObject rootObject;
        public Button vrButton;
    }


    [SerializeField]
    private ScrollButton prevButton;

    [SerializeField]
    private ScrollButton nextButton;

    /// <summary>
    /// A single override controller is shared by every slot and only relays the template's
    /// controller to each slot's Animator.
    /// </summary>
    private AnimatorOverrideController overrideController;

    [SerializeField]
    private Animator listItemAnimatorTemplate;

    /// <summary>
    /// Delay between triggering successive slots, which produces the staggered wave.
    /// </summary>
    [SerializeField]
    private float waitUntilNextAnimationSec = 0.05f;

    public Action OnScrollNext;
    public Action OnScrollPrev;

    /// <summary>
    /// Index of the first data item on the current page; it stays at -1 until the first scroll.
    /// </summary>
    private int currIndex = -1;


    private VirtualizedList.IListItem[] listItems;
    private VirtualizedList.IDataSourceItem[] dataSourceItems;

    public bool StartedScrolling { get; private set; }
    public bool FinishedScrolling { get; private set; }

    private void Awake()
    {
        overrideController = new AnimatorOverrideController();
    }

    /// <summary>
    /// Swaps in new data and redraws the current page without waiting for animations.
    /// </summary>
    public void RefreshDataSource(IDataSourceItem[] dataSourceItems)
    {
        this.dataSourceItems = dataSourceItems;

        // While the page start is past the new end, step back one page; for example, with 3 slots,
        // currIndex 6 and a new length of 5, the check 4 < 6 holds and currIndex becomes 3.
        while (dataSourceItems.Length - 1 < currIndex)
        {
            currIndex -= listItems.Length;
        }

        // The clamp keeps a negative index, such as the initial -1 or an over-shifted one, from
        // becoming the page start.
        StartPersistentCoroutine(ScrollTo(Mathf.Max(currIndex, 0), false));
    }

    public void Init(IListItem[] listItems, IDataSourceItem[] dataSourceItems)
    {
        this.listItems = listItems;
        this.dataSourceItems = dataSourceItems;

        foreach (var item in listItems)
        {
            GameObject curListItem = item.GetRootObject();
            item.contentContainer.SetActive(false);

            // An Animator is added when missing, so that the trigger calls below always find one.
            if (curListItem.GetComponent<Animator>() == null)
            {
                curListItem.AddComponent<Animator>();
            }

            overrideController.runtimeAnimatorController = listItemAnimatorTemplate.runtimeAnimatorController;
            curListItem.GetComponent<Animator>().runtimeAnimatorController = overrideController.runtimeAnimatorController;
        }

        // The animation and the content refill start together, and ScrollTo's ReadyForUpdate wait
        // keeps each slot's refill in step with its animation.
        nextButton.vrButton.onClick.AddListener(() =>
        {
            int nextIndex = currIndex + listItems.Length;

            StartCoroutine(playScrollAnim(true));
            StartPersistentCoroutine(ScrollTo(nextIndex));

            if (OnScrollNext != null)
            {
                OnScrollNext();
            }
        });


        prevButton.vrButton.onClick.AddListener(() =>
        {
            int prevIndex = currIndex - listItems.Length;

            StartCoroutine(playScrollAnim(false));
            StartPersistentCoroutine(ScrollTo(prevIndex));

            if (OnScrollPrev != null)
            {
                OnScrollPrev();
            }
        });


        // Both buttons start hidden, and ScrollTo later shows whichever has a page to reach.
        nextButton.rootObject.SetActive(false);
        prevButton.rootObject.SetActive(false);

        // With empty data no page is drawn and the buttons stay hidden.
        if (dataSourceItems.Length > 0)
        {
            StartPersistentCoroutine(ScrollTo(0, false));
        }
    }


    /// <summary>
    /// Polls every frame until the slot's controller reports FinishedScrolling, then runs the
    /// slot's post-scroll hook; only the monitor for the final slot clears StartedScrolling and
    /// sets FinishedScrolling.
    /// </summary>
    IEnumerator monitorEndOfScrollingAnim(IListItem curItem, bool isLastOne = false)
    {
        while (!curItem.GetRootObject().GetComponent<VirtualizedListItemController>().FinishedScrolling)
        {
            yield return null;
        }

        curItem.PostScrollAnim();
        if (isLastOne)
        {
            StartedScrolling = false;
            FinishedScrolling = true;
        }
        yield return null;
    }

    /// <summary>
    /// The first phase fires the scroll trigger on each slot, then a second phase fires the P2
    /// trigger, each spaced by waitUntilNextAnimationSec.
    /// </summary>
    IEnumerator playScrollAnim(bool scrollNext)
    {
        Lock();

        StartedScrolling = true;
        FinishedScrolling = false;

        // First phase
        for (int i = 0; i < listItems.Length; i++)
        {
            var curListItem = listItems[i];
            // When scrolling back, slots are visited last to first, so the wave runs in the
            // opposite direction.
            if (scrollNext == false)
            {
                int index = listItems.Length - 1 - i;
                curListItem = listItems[index];
            }

            curListItem.PreScrollAnim();

            Animator curAniamtor = curListItem.GetRootObject().GetComponent<Animator>();
            overrideController.runtimeAnimatorController = listItemAnimatorTemplate.runtimeAnimatorController;
            curAniamtor.runtimeAnimatorController = overrideController.runtimeAnimatorController;
            curAniamtor.enabled = true;
            curAniamtor.SetBool(isSelected, false);

            if (scrollNext)
            {
                curAniamtor.SetTrigger(listScrollNext);
            }
            else
            {
                curAniamtor.SetTrigger(listScrollPrev);
            }

            // Reset here so the monitors started in the second phase wait for this scroll to
            // finish and not the previous one.
            curListItem.GetRootObject().GetComponent<VirtualizedListItemController>().FinishedScrolling = false;

            yield return new WaitForSeconds(waitUntilNextAnimationSec);
        }

        // An extra gap separates the last first-phase trigger from the first second-phase trigger.
        yield return new WaitForSeconds(waitUntilNextAnimationSec);

        // Second phase
        for (int i = 0; i < listItems.Length; i++)
        {
            var curListItem = listItems[i];
            if (scrollNext == false)
            {
                int index = listItems.Length - 1 - i;
                curListItem = listItems[index];
            }

            Animator curAniamtor = curListItem.GetRootObject().GetComponent<Animator>();
            overrideController.runtimeAnimatorController = listItemAnimatorTemplate.runtimeAnimatorController;
            curAniamtor.runtimeAnimatorController = overrideController.runtimeAnimatorController;
            curAniamtor.enabled = true;

            if (scrollNext)
            {
                curAniamtor.SetTrigger(listScrollNextP2);
            }
            else
            {
                curAniamtor.SetTrigger(listScrollPrevP2);
            }

            // Only the last slot of the second phase gets the monitor that closes the whole
            // scroll.
            if (i == (listItems.Length - 1))
            {
                StartCoroutine(monitorEndOfScrollingAnim(curListItem, true));
            }
            else
            {
                StartCoroutine(monitorEndOfScrollingAnim(curListItem));
            }

            yield return new WaitForSeconds(waitUntilNextAnimationSec);
        }

        yield return null;


        // Buttons unlock once every second-phase trigger is issued, before the slots report that
        // they have finished.
        Unlock();
    }

    /// <summary>
    /// With waitForAnim false, as in Init and RefreshDataSource, slots are filled at once.
    /// </summary>
    IEnumerator ScrollTo(int index, bool waitForAnim = true)
    {
        currIndex = index;

        // Example: with 3 slots, 7 items and index 3, next shows because 6 < 7 and prev shows
        // because 0 >= 0; at index 6, next hides because 9 is not below 7.
        nextButton.rootObject.SetActive(currIndex + listItems.Length < dataSourceItems.Length);
        prevButton.rootObject.SetActive(currIndex - listItems.Length >= 0);

        for (int i = 0; i < listItems.Length; i++)
        {
            IListItem curListItem = listItems[i];

            // Slots are filled in order, so a slot that is not ready also delays the slots after
            // it.
            while (waitForAnim && (curListItem.GetRootObject().GetComponent<VirtualizedListItemController>().ReadyForUpdate == false))
            {
                yield return null;
            }

            // Slots beyond the end of the data hide their content; at index 6 with 7 items, only
            // slot 0 is filled.
            bool dataAvailable = currIndex + i < dataSourceItems.Length;
            curListItem.contentContainer.SetActive(dataAvailable);

            if (dataAvailable)
            {
                var curListItemData = dataSourceItems[currIndex + i];
                curListItemData.Activate(curListItem);
                // Clearing ReadyForUpdate makes the next animated scroll wait until the controller
                // sets it again.
                curListItem.GetRootObject().GetComponent<VirtualizedListItemController>().ReadyForUpdate = false;
            }
        }

        yield return null;
    }

    public void Lock()
    {
        nextButton.vrButton.interactable = false;
        prevButton.vrButton.interactable = false;
    }

    public void Unlock()
    {
        nextButton.vrButton.interactable = true;
        prevButton.vrButton.interactable = true;
    }
}

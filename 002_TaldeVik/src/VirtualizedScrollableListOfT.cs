/*
 * Shows a long data array through a fixed window of recycled item views, moving one entry per step
 * while the previous or next button is hovered. Init builds the views and one spare, then starts a
 * per-frame loop. Hover events only set flags, and the loop turns a set flag into a ScrollTo step
 * when no step is running, with isScrolling as the shared guard. Each step fills the spare with
 * the incoming entry, animates the container by one cell, then rotates the view array so the view
 * that left becomes the new spare.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;

public class VirtualizedScrollableList<T> : Coroutiner
{
    /// <summary>
    /// Base for one reusable view. Activate binds it to a data entry, and parent must be the object
    /// whose GridLayoutGroup Init reads for the cell size.
    /// </summary>
    [System.Serializable]
    [RequireComponent(typeof(GridLayoutGroup))]
    public abstract class ListItemBase : Coroutiner
    {
        public GameObject parent;
        public abstract GameObject GetRootObject();
        public abstract float GetSize();

        public abstract void Activate(T dataSource);
    }

    /// <summary>
    /// Length of one single-entry step. The curve is sampled at t divided by this value.
    /// </summary>
    [SerializeField]
    protected float scrollingDurationSec = 10;

    /// <summary>
    /// Size of the visible window: how many views are created, not counting the spare.
    /// </summary>
    [SerializeField]
    private int numberOfObjects = 3;

    /// <summary>
    /// Sampled with the step's progress from 0 to 1. Its value times the cell size is the
    /// container's travel, so a curve ending at 1 moves exactly one cell.
    /// </summary>
    [SerializeField]
    private AnimationCurve speedCurve;

    private Transform listItemContainer;

    [SerializeField]
    protected ScrollButton prevButton;
    [SerializeField]
    protected ScrollButton nextButton;

    [SerializeField]
    private Orientation orientation;
    
    /// <summary>
    /// Set and cleared only by hover events, and read by the scroll loop each frame.
    /// </summary>
    private bool goNext  = false;
    private bool goPrev = false;

    private ListItemBase[] listItems;
    /// <summary>
    /// Extra view, hidden when idle, that receives the entry scrolling into view. After each step
    /// it is exchanged with the view that scrolled out.
    /// </summary>
    private ListItemBase tempListItem;

    private T[] dataSourceItems;

    /// <summary>
    /// True while a ScrollTo runs, so the loop never starts two overlapping steps.
    /// </summary>
    private bool isScrolling = false;
    /// <summary>
    /// Cell size plus spacing, which is the distance of one step.
    /// </summary>
    private Vector2 listItemObjectSize;
    /// <summary>
    /// Data index shown by the first view. The window covers currIndex to currIndex +
    /// numberOfObjects - 1.
    /// </summary>
    private int currIndex = 0;

    public void RefreshDataSource(T[] dataSourceItems)
    {
        this.dataSourceItems = dataSourceItems;

        // If the old position leaves too few entries to fill every view, the window restarts at 0.
        // For example, with 3 views at index 5 and 7 new entries, 7 < 8, so it resets.
        if(dataSourceItems.Length < currIndex + listItems.Length)
        {
            currIndex = 0;
        }

        for (int i = 0; i < listItems.Length; i++)
        {
            // Views past the end of the data are hidden rather than bound.
            bool dataAvailable = currIndex + i < dataSourceItems.Length;
            listItems[i].GetRootObject().SetActive(dataAvailable);

            if (dataAvailable)
            {
                T dataSource = dataSourceItems[currIndex + i];
                listItems[i].Activate(dataSource);
            }
        }

        // Next is offered only when entries lie beyond the last view, and previous only when the
        // window is not at 0.
        SetNextButtonActive(currIndex + listItems.Length < dataSourceItems.Length);
        SetPrevButtonActive(currIndex > 0);

        // With fewer entries than views no step can bring in a new entry, so the spare stays
        // hidden.
        if(dataSourceItems.Length < listItems.Length)
        {
            tempListItem.GetRootObject().SetActive(false);
        }

        // The index equals currIndex, so this only re-aligns the container and updates the
        // buttons, with no animation.
        StartCoroutine(AlignWhenIdle());
    }

    private IEnumerator AlignWhenIdle()
    {
        while (isScrolling)
        {
            yield return null;
        }
        StartCoroutine(ScrollTo(currIndex));
    }

    public virtual void SetNextButtonActive(bool value)
    {
        nextButton.rootObject.SetActive(value);
    }
    public virtual void SetPrevButtonActive(bool value)
    {
        prevButton.rootObject.SetActive(value);
    }


    /// <summary>
    /// Must run before RefreshDataSource, which relies on listItems and tempListItem built here.
    /// The given view becomes slot 0, and numberOfObjects - 1 clones under listItem.parent fill the
    /// other slots.
    /// </summary>
    public void Init(ListItemBase listItem, T[] dataSourceItems)
    {
        this.dataSourceItems = dataSourceItems;

        listItemContainer = listItem.parent.transform;

        GridLayoutGroup listItemLayoutGroup = listItem.parent.GetComponent<GridLayoutGroup>();
        // A missing layout is logged and then added, so a cell size can still be read, though from
        // the component's defaults.
        if (listItemLayoutGroup == null)
        {
            Debug.LogError("Parent does not contain GridLayoutGroup component", listItem.parent);
            listItemLayoutGroup = listItem.parent.AddComponent<GridLayoutGroup>();
        }

        listItemObjectSize = (listItemLayoutGroup.cellSize + listItemLayoutGroup.spacing);

        tempListItem = GameObject.Instantiate(listItem, listItemContainer);
        tempListItem.GetRootObject().SetActive(false);

        this.listItems = new ListItemBase[numberOfObjects];

        this.listItems[0] = listItem;

        for (int i = 1; i < numberOfObjects; i++)
        {
            this.listItems[i] = GameObject.Instantiate(listItem, listItemContainer);
            GameObject rootObject = this.listItems[i].GetRootObject();
            rootObject.SetActive(false);
        }
        
        // Ending the hover or disabling the detector clears the flag. ScrollTo has no bounds check
        // of its own, so these clears and the hidden buttons are what stop stepping at the ends.
        prevButton.hoverDetector.onHoverStart += () => goPrev = true;
        prevButton.hoverDetector.onHoverEnd += () => goPrev = false;
        prevButton.hoverDetector.onDisable += () => goPrev = false;

        nextButton.hoverDetector.onHoverStart += () => goNext = true;
        nextButton.hoverDetector.onHoverEnd += () => goNext = false;
        nextButton.hoverDetector.onDisable += () => goNext = false;

        SetNextButtonActive(false);
        SetPrevButtonActive(false);

        // currIndex is still 0, so this step only aligns the container and sets the buttons.
        StartPersistentCoroutine( ScrollTo(0) );
        for (int i = 0; i < listItems.Length; i++)
        {
            bool dataAvailable = currIndex + i < dataSourceItems.Length;
            listItems[i].GetRootObject().SetActive(dataAvailable);

            if (dataAvailable)
            {
                T dataSource = dataSourceItems[currIndex + i];
                listItems[i].Activate(dataSource);
            }
        }

        StartPersistentCoroutine( ScrollCoroutine() );
    }

    /// <summary>
    /// Holding a button gives repeated steps: once a step finishes, the still-set flag starts the
    /// next one on a following frame.
    /// </summary>
    private IEnumerator ScrollCoroutine()
    {
        while (true)
        {
            if (!isScrolling)
            {
                if (goNext)
                {
                    // Set before starting the step so that the next frame does not launch a second
                    // step.
                    isScrolling = true;

                    int nextIndex = currIndex + 1;
                    StartCoroutine(ScrollTo(nextIndex) );
                }
                else if (goPrev)
                {
                    isScrolling = true;

                    int prevIndex = currIndex - 1;
                    StartCoroutine(ScrollTo(prevIndex) );
                }
            }

            yield return null;
        }
    }

    //Ensures items are Aligned within their container ready for scrolling
    private float AlignItemContainer()
    {
        // Shifts the container by half a cell along the scroll axis while the spare is active,
        // because it then takes an extra grid cell. Puts the container back to 0 when the spare is
        // hidden, and returns the shift for ScrollTo to subtract.
        float offset = 0;
        int visibleItemCount = Mathf.Min(numberOfObjects, dataSourceItems.Length);

        if (orientation == Orientation.Vertical)
        {
            offset = tempListItem.GetRootObject().activeSelf ? listItemObjectSize.y / 2.0f : 0;

            listItemContainer.localPosition = new Vector3(0, offset, 0);
        }

        else if (orientation == Orientation.Horizontal)
        {
            offset = tempListItem.GetRootObject().activeSelf? listItemObjectSize.x / 2.0f : 0;

            listItemContainer.localPosition = new Vector3(offset, 0, 0);
        }

        return offset;
    }

    private IEnumerator ScrollTo(int index)
    {
        isScrolling = true;
        var offset = AlignItemContainer();

        if (index != currIndex)
        {
            //Check if we're scrolling next or prev
            float sign = Mathf.Sign(currIndex - index);

            // sign is -1 when stepping next and +1 when stepping back. For example, currIndex 2 to
            // index 3 gives Sign(-1). currIndex is updated before the animation runs.
            currIndex = index;


            // Data index the spare will show: the new first entry when stepping back, or the new
            // last visible entry when stepping forward. For example, 3 views and 10 entries,
            // stepping to 3, gives nextPos min(5, 9) = 5.
            int prevPos = Mathf.Max(currIndex, 0);
            int nextPos = Mathf.Min(currIndex + listItems.Length-1, dataSourceItems.Length-1);

            int thisDSIndexPos = sign > 0 ? prevPos : nextPos;

            int itemPositionPrev = 0;
            int itemPositionNext = 0;

            // Leaves itemPositionNext at the data index of the last view that has data, then
            // clamps it to a view slot. With a full window this is the last slot, numberOfObjects
            // - 1.
            for (int i = 0; i < listItems.Length; i++)
            {
                if(currIndex + i < dataSourceItems.Length)
                {
                    itemPositionNext = currIndex + i;
                }
            }

            itemPositionNext = Mathf.Min(itemPositionNext, listItems.Length - 1);

            // Putting the spare first or last in the hierarchy makes the grid lay it out before or
            // after the visible views, on the side the entry comes from.
            if (sign > 0)
            {
               tempListItem.transform.SetAsFirstSibling();
            }
            else
            {
                tempListItem.transform.SetAsLastSibling();
            }
 
            // Activated first so the alignment below counts its cell, then hidden again if its
            // data index is past the end.
            tempListItem.GetRootObject().SetActive(dataSourceItems.Length > listItems.Length);
            offset = AlignItemContainer();

            bool dataAvailable = thisDSIndexPos < dataSourceItems.Length;
            tempListItem.GetRootObject().SetActive(dataAvailable);

            if (dataAvailable)
            {
                T dataSourceItem = dataSourceItems[thisDSIndexPos];
                tempListItem.Activate(dataSourceItem);
            }

            // Stepping next vertically, the position runs from curve(0)·step - offset to
            // curve(1)·step - offset, so a 0-to-1 curve raises the container one full cell.
            // Stepping back runs the other way, and horizontal movement uses +sign for x.
            float nextPosition = 0;
            for (float t = 0; t < scrollingDurationSec; t += Time.deltaTime)
            {
                if (orientation == Orientation.Vertical)
                {
                    nextPosition = speedCurve.Evaluate(t / scrollingDurationSec) * listItemObjectSize.y - offset;
                    listItemContainer.localPosition = new Vector3(listItemContainer.localPosition.x, -sign * nextPosition, listItemContainer.localPosition.z);
                }

                else if (orientation == Orientation.Horizontal) 
                {
                    nextPosition = speedCurve.Evaluate(t / scrollingDurationSec) * listItemObjectSize.x - offset;
                    listItemContainer.localPosition = new Vector3(sign * nextPosition, listItemContainer.localPosition.y, listItemContainer.localPosition.z);
                }
                yield return null;
            }
            

            // Stepping next, slot 0 has scrolled out, so Push shifts the others toward the front
            // and puts the spare last; the view taken here becomes the new spare. Stepping back,
            // the last slot leaves and the spare goes in at slot 0.
            var scrolledOutItem = listItems[ sign < 0 ? itemPositionPrev : itemPositionNext];
            listItems = Push(listItems, tempListItem, sign < 0);
            tempListItem = scrolledOutItem;

        }
        
        SetNextButtonActive(currIndex + listItems.Length < dataSourceItems.Length);
        SetPrevButtonActive(currIndex-1 >= 0);

        // Releases the loop so it can start another step.
        isScrolling = false;
    }

    /// <summary>
    /// Lock and Unlock rely on a VRButton on each button's root object.
    /// </summary>
    public void Lock()
    {
        nextButton.rootObject.GetComponent<VRButton>().SetIsLocked(true);
        prevButton.rootObject.GetComponent<VRButton>().SetIsLocked(true);
    }

    public void Unlock()
    {
        nextButton.rootObject.GetComponent<VRButton>().SetIsLocked(false);
        prevButton.rootObject.GetComponent<VRButton>().SetIsLocked(false);
    }

    /// <summary>
    /// Shifts in place and returns the same array. insertAtTheEnd drops element 0 and appends;
    /// otherwise it drops the last element and prepends. For example, [A,B,C] with D at the end
    /// gives [B,C,D].
    /// </summary>
    private ListItemBase[] Push(ListItemBase[] listItems, ListItemBase listItemToAdd, bool insertAtTheEnd)
    {
        if (insertAtTheEnd == false)
        {
            for (int i = listItems.Length - 1; i > 0; i--)
            {
                listItems[i] = listItems[i-1];
            }

            listItems[0] = listItemToAdd;

        }
        else
        {
            for (int i = 0; i < listItems.Length - 1; i++)
            {
                listItems[i] = listItems[i + 1];
            }

            listItems[listItems.Length-1] = listItemToAdd;
        }

        return listItems;
    }

    
}

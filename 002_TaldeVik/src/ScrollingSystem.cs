/*
 * Scrolls a content panel up or down while the crosshair hovers one of two arrow buttons, using a
 * persistent coroutine that runs once per frame. Hover start on an arrow sets the scrolling
 * direction and hover end on either arrow sets it back to Idle. The coroutine moves the content
 * until it passes contentTop or contentBottom, snaps it to that bound, and hides that arrow's
 * button. When highlighting is enabled, it also switches row colliders on and off so that only
 * rows inside a fixed band can be hovered.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ScrollingSystem : Coroutiner {

    [System.Serializable]
    private class ScrollingArrow {
        public VRButton scrollButton;
        public Image imageUnselected;
        public Image imageSelected;
    }

    private enum ScrollingDirection {
        Idle,
        ScrollingUp,
        ScrollingDown
    };

    [SerializeField] ScrollingArrow upArrow;
    [SerializeField] ScrollingArrow downArrow;
    [SerializeField] GameObject scrollingContent;

    [SerializeField] bool highlightSystemEnabled;
    [SerializeField] ChangeSelectedRow changeSelectedRow;

    /// <summary>
    /// Speed in units per second, because it is scaled by Time.deltaTime before the world-space
    /// Translate.
    /// </summary>
    [SerializeField] float scrollSpeed = 1.8f;

    ScrollingDirection scrollingDirection = ScrollingDirection.Idle;

    /// <summary>
    /// Starts true, so ScrollUp does nothing until the content has first moved down.
    /// </summary>
    bool isAtTheTop = true;
    bool isAtTheBottom = false;

    float contentTop;
    float contentBottom;
    float origContentYPos;

    void Awake() {
        // Captured before Start calls RecalcContentDimension, so ResetScrollingSystem can restore
        // this y and recompute the bounds from it.
        origContentYPos = scrollingContent.transform.localPosition.y;
    }

    private void Start() {
        InitCrosshairs();
        StartPersistentCoroutine(Scroll());
    }

    void InitCrosshairs() {
        upArrow.scrollButton.hoverDetector.onHoverStart += ScrollUp;
        downArrow.scrollButton.hoverDetector.onHoverStart += ScrollDown;

        upArrow.scrollButton.hoverDetector.onHoverEnd += StopScrolling;
        downArrow.scrollButton.hoverDetector.onHoverEnd += StopScrolling;
    }

    /// <summary>
    /// Puts the content back at its original y, recomputes the bounds and returns to the at-top
    /// state. Both arrow buttons stay active, but only the down arrow's unselected image is shown.
    /// </summary>
    public void ResetScrollingSystem() {

        // Reset Position
        scrollingContent.transform.localPosition = new Vector3(scrollingContent.transform.localPosition.x, origContentYPos, scrollingContent.transform.localPosition.z);
        RecalcContentDimension();

        // Reset Icons
        upArrow.imageUnselected.gameObject.SetActive(false);
        upArrow.imageSelected.gameObject.SetActive(false);
        upArrow.scrollButton.gameObject.SetActive(true);
        downArrow.imageUnselected.gameObject.SetActive(true);
        downArrow.imageSelected.gameObject.SetActive(false);
        downArrow.scrollButton.gameObject.SetActive(true);

        // Reset States
        isAtTheTop = true;
        isAtTheBottom = false;
        StopScrolling();
    }

    private void RecalcContentDimension() {
        contentTop = scrollingContent.transform.localPosition.y;
        // Example: with contentTop 0, a viewport 10 high and content 25 high, contentBottom is 0 -
        // 10 + 25 = 15, so scrolling down raises y from 0 to 15.
        contentBottom = contentTop - GetComponent<RectTransform>().rect.height + (scrollingContent.GetComponent<RectTransform>().rect.height);
    }

    IEnumerator Scroll() {
        RecalcContentDimension();

        // Left null when highlighting is off; each later use of rowsColliders is guarded by
        // highlightSystemEnabled. The array is read once here, when the coroutine starts.
        BoxCollider[] rowsColliders = highlightSystemEnabled 
            ? changeSelectedRow.collidersList 
            : null;

        while (true) {

            // Sampled before this frame's Translate, so the collider band below uses the position
            // from the start of the frame.
            float currentPosition = scrollingContent.transform.localPosition.y;
            if (scrollingDirection == ScrollingDirection.ScrollingUp) {

                if (isAtTheBottom) {
                    isAtTheBottom = false;
                    downArrow.scrollButton.gameObject.SetActive(true);
                    if (highlightSystemEnabled) {
                        rowsColliders[rowsColliders.Length-1].gameObject.SetActive(false);
                    }
                }

                if (currentPosition > contentTop) {
                    // Scrolling up moves the content down until its y reaches contentTop.
                    var translation = scrollSpeed * Vector3.down * Time.deltaTime;
                    scrollingContent.transform.Translate(translation, Space.World);

                    if (highlightSystemEnabled) {
                        for (int i = 0; i < rowsColliders.Length; i++) {
                            // Gives row i's y as offset from the first row, shifted by the
                            // content's y. A row stays active only in the band [contentTop - 3,
                            // contentTop - 0.45). For example, with contentTop 0, a row at -2 is
                            // active and a row at -0.2 is not.
                            var colliderPosition = rowsColliders[i].transform.localPosition.y + currentPosition - rowsColliders[0].transform.localPosition.y;
                            bool activate = colliderPosition >= (contentTop - 3f) && colliderPosition < (contentTop - 0.45f);
                            rowsColliders[i].gameObject.SetActive(activate);
                        }
                    }
                    // Snaps back when a frame's step overshoots the top, then re-enables the first
                    // row's collider.
                    if (scrollingContent.transform.localPosition.y < contentTop) {
                        ResetContentPosition(contentTop, upArrow);
                        isAtTheTop = true;
                        if (highlightSystemEnabled) {
                            rowsColliders[0].gameObject.SetActive(true);
                            
                        }
                    }

                } else {
                   scrollingDirection = ScrollingDirection.Idle;
                }   
            }
            else if (scrollingDirection == ScrollingDirection.ScrollingDown) {

                // When leaving the top, the up button is shown again and the first row's collider
                // is switched off until the band loop decides.
                if (isAtTheTop) {
                    isAtTheTop = false;
                    upArrow.scrollButton.gameObject.SetActive(true);
                    if (highlightSystemEnabled) {
                        rowsColliders[0].gameObject.SetActive(false);
                    }
                }

                if (currentPosition < contentBottom) {
                    var translation = scrollSpeed * Vector3.up * Time.deltaTime;
                    scrollingContent.transform.Translate(translation, Space.World);

                    if (highlightSystemEnabled) {
                        for (int i = 0; i < rowsColliders.Length; i++) {
                            var colliderPosition = rowsColliders[i].transform.localPosition.y + currentPosition - rowsColliders[0].transform.localPosition.y;
                            bool activate = colliderPosition >= (contentTop - 3f) && colliderPosition < (contentTop - 0.45f);
                            rowsColliders[i].gameObject.SetActive(activate);
                        }
                    }
                    if (scrollingContent.transform.localPosition.y > contentBottom) {
                       
                        ResetContentPosition(contentBottom, downArrow);
                        isAtTheBottom = true;

                        if (highlightSystemEnabled) {
                            rowsColliders[rowsColliders.Length - 1].gameObject.SetActive(true);                            
                        }
                     }

                } else {
                    scrollingDirection = ScrollingDirection.Idle;
                }   
            }

            yield return null;
        }
    }

    /// <summary>
    /// Clamps the content to a bound and stops scrolling. It also hides the selected image and the
    /// button of the arrow that reached that bound, so that direction can't be hovered again until
    /// the other direction moves the content.
    /// </summary>
    void ResetContentPosition(float newPosition, ScrollingArrow scrollingArrow) {
        var position = scrollingContent.transform.localPosition;
        position.y = newPosition;
        scrollingContent.transform.localPosition = position;
        scrollingDirection = ScrollingDirection.Idle;
        scrollingArrow.imageSelected.gameObject.SetActive(false);
        scrollingArrow.scrollButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Ignored at the top. Otherwise it shows the up arrow as selected and restores the down
    /// arrow's unselected image.
    /// </summary>
    void ScrollUp() {
        if (!isAtTheTop) {
            scrollingDirection = ScrollingDirection.ScrollingUp;
            upArrow.imageUnselected.gameObject.SetActive(false);
            upArrow.imageSelected.gameObject.SetActive(true);
            downArrow.imageUnselected.gameObject.SetActive(true);
        }
    }
    void ScrollDown() {
        if (!isAtTheBottom) {
            scrollingDirection = ScrollingDirection.ScrollingDown;
            downArrow.imageUnselected.gameObject.SetActive(false);
            downArrow.imageSelected.gameObject.SetActive(true);
            upArrow.imageUnselected.gameObject.SetActive(true);

        }
    }
    void StopScrolling() {
        scrollingDirection = ScrollingDirection.Idle;
    }
}

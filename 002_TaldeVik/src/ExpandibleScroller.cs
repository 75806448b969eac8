/*
 * Builds a vertical list from a prototype element and scrolls it while the pointer hovers over the
 * up or down button. Init instantiates the prototype elementCount times through the Zenject
 * container, stacks the copies one prototype height apart and hides the prototype. It then derives
 * a scroll range from the mask's bottom edge and the last element's bottom edge. Pointer enter and
 * exit on the buttons set two flags, which a per-frame loop reads to move elementsParent within
 * that range. The overload that takes a callback also wires each element's first Button to report
 * its index.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using Zenject;
using TaldeVik.UI;
using TaldeVik.Core;


public class ExpandibleScroller : MonoBehaviour
{
    [SerializeField]
    private RectTransform prototypeRoot;

    [SerializeField]
    private RectTransform elementsParent;

    [SerializeField]
    private RectTransform elementsMask;

    [SerializeField]
    private Button upButtonRoot;

    [SerializeField]
    private Button downButtonRoot;

    [Inject]
    private DiContainer container = null;


    /// <summary>
    /// Local units per second; at 60 frames per second, one frame moves 3 / 60 = 0.05 units.
    /// </summary>
    const float SCROLL_SPEED = 3f;

    public URLImage HighlighterImage;

    /// <summary>
    /// Set only by the overload that takes a click callback.
    /// </summary>
    public GameObject[] CreatedGameObjects { get; private set; }

    public GameObject[] Init(int elementCount, System.Action<int> onElementClicked)
    {
        CreatedGameObjects = Init(elementCount);
        for (int i = 0; i < CreatedGameObjects.Length; i++)
        {
            // Copied so that each listener keeps its own index instead of sharing the loop
            // variable.
            int index = i;
            Button button = CreatedGameObjects[i].GetComponentInChildren<Button>();
            if (button != null)
                button.onClick.AddListener(() => onElementClicked(index));
        }
        return CreatedGameObjects;
    }

    public GameObject[] Init(int elementCount)
    {
        var scrollElements = new GameObject[elementCount];
        var scrollElementTransforms = new RectTransform[elementCount];
        // Instantiate the element prototype and account for resulting layout
        for (int i = 0; i < elementCount; i++)
        {
            // Creating the element through the container lets it receive its injections.
            var element = container.InstantiatePrefab(prototypeRoot.gameObject);
            // The prototype must carry an IScrollElement component, because its RectTransform is
            // read without a null check.
            var elementScriptRef = element.GetComponent<IScrollElement>();
            var elementTransform = elementScriptRef.RectTransform;


            elementTransform.SetParent(elementsParent);
            // Each copy takes the prototype's current index and pushes the prototype one place
            // later, so the copies end up in order just before it.
            elementTransform.SetSiblingIndex(prototypeRoot.transform.GetSiblingIndex());
            elementTransform.localScale = Vector3.one;
            elementTransform.localRotation = prototypeRoot.localRotation;
            // Example: a prototype at y = 0 with height 50 puts element 2 at y = -100.
            var targetPosition = prototypeRoot.localPosition + Vector3.down * prototypeRoot.rect.height * i;
            elementTransform.localPosition = targetPosition;

            scrollElements[i] = element;
            scrollElementTransforms[i] = elementTransform;
        }

        prototypeRoot.gameObject.SetActive(false);

        // turn on scrolling for list if the element overflows beneath or above our area

        // Get max allowed scrolling distance
        Vector3 maskTopExtentWorldSpace = this.elementsMask.TransformPoint(this.elementsMask.rect.max);
        Vector3 maskBottomExtentWorldSpace = this.elementsMask.TransformPoint(this.elementsMask.rect.min);

        // With no elements, the last bottom equals the mask bottom, so the range is zero and the
        // down button is hidden.
        var lastElementBottomExtentWorldSpace = scrollElementTransforms.Length == 0
            ? maskBottomExtentWorldSpace
            : scrollElementTransforms[scrollElementTransforms.Length - 1].TransformPoint(scrollElementTransforms[scrollElementTransforms.Length - 1].rect.min);

        var maxScrollY = elementsParent.localPosition.y;
        // Example: a mask bottom at -200 and a last-element bottom at -350 in the parent's space
        // give minScrollY = y + 150; the swap below turns this into the range y to y + 150.
        var minScrollY = elementsParent.localPosition.y +
                        (elementsParent.parent.InverseTransformPoint(maskBottomExtentWorldSpace).y -
                         elementsParent.parent.InverseTransformPoint(lastElementBottomExtentWorldSpace).y);

        // visibility of top and bottom edge of scroll mask in localspace of list content
        var localBounds = new Rect
        {
            min = elementsParent.parent.InverseTransformPoint(maskBottomExtentWorldSpace),
            max = elementsParent.parent.InverseTransformPoint(maskTopExtentWorldSpace)
        };


        if (minScrollY > maxScrollY)
        {
            var t = minScrollY;
            minScrollY = maxScrollY;
            maxScrollY = t;

        }
        else
        {
            // Everything fits inside the mask, so there is nothing to scroll down to.
            downButtonRoot.gameObject.SetActive(false);
        }


        // These flags are shared by the pointer subscriptions and the update loop.
        var isScrollingUp = false;
        var isScrollingDown = false;
        upButtonRoot.OnPointerEnterAsObservable()
            .TakeUntilDestroy(this)
            .Subscribe(_ => isScrollingUp = true);

        upButtonRoot.OnPointerExitAsObservable()
            .TakeUntilDestroy(this)
            .Subscribe(_ => isScrollingUp = false);

        downButtonRoot.OnPointerEnterAsObservable()
            .TakeUntilDestroy(this)
            .Subscribe(_ => isScrollingDown = true);

        downButtonRoot.OnPointerExitAsObservable()
            .TakeUntilDestroy(this)
            .Subscribe(_ => isScrollingDown = false);

        Observable.EveryUpdate()
            .TakeUntilDestroy(this)
            .Subscribe(_ =>
            {
                if (isScrollingUp || isScrollingDown)
                {
                    var scrollSpeed = 0f;
                    // If both flags are set, scrolling up wins.
                    if(isScrollingUp)
                    {
                        scrollSpeed = -SCROLL_SPEED;
                        // Moving back toward the start makes downward scrolling possible again, so
                        // the down button returns.
                        this.downButtonRoot.gameObject.SetActive(true);
                    }
                    else if(isScrollingDown)
                    {
                        scrollSpeed = SCROLL_SPEED;
                        this.upButtonRoot.gameObject.SetActive(true);
                    }

                    var currentPosition = elementsParent.localPosition;
                    // Unscaled time keeps scrolling at the same speed when Time.timeScale changes.
                    currentPosition.y += scrollSpeed * Time.unscaledDeltaTime;

                    var reachedMaxScrolling = currentPosition.y >= maxScrollY;
                    var reachedMinScrolling = currentPosition.y <= minScrollY;
                    // At either end the flag is cleared and that button is hidden, so movement
                    // stops until the pointer enters a button again.
                    if (reachedMinScrolling)
                    {
                        isScrollingUp = false;
                        this.upButtonRoot.gameObject.SetActive(false);
                    }
                    if (reachedMaxScrolling)
                    {
                        isScrollingDown =false;
                        this.downButtonRoot.gameObject.SetActive(false);
                    }
                    

                    currentPosition.y = Mathf.Clamp(currentPosition.y, minScrollY, maxScrollY);
                    elementsParent.localPosition = currentPosition;
                }
            });


        // Scrolling up starts disabled; the downward branch re-shows the up button once the
        // content has moved.
        upButtonRoot.gameObject.SetActive(false);

        return scrollElements;
    }
}

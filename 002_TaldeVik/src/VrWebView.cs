/*
 * Feeds headset pointer input to an embedded web page drawn on a RawImage. Update waits until
 * CinemaFramework.Instance reports ready, then takes its texture and back callback and runs
 * ProcessInputs every frame. The Unity pointer handlers only set the Hovering and PointerDown
 * flags. ProcessInputs compares those flags with last frame's copies to find edges, then sends
 * hover, touch, swipe and back events stamped with milliseconds.
 */
using TaldeVik.Services.VrInput;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

public class VrWebView : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler {
    /// <summary>
    /// Converts screen-pixel swipe distance into page units: 1000 pixels become 1.0.
    /// </summary>
    private readonly Vector2 SwipeScale = new Vector2(0.001f, 0.001f);
    /// <summary>
    /// A release that has moved more than 100 pixels since the press counts as a swipe. Squared
    /// lengths are compared, so no square root is needed.
    /// </summary>
    private const float MIN_SWIPE_DISTANCE = 100f;
    private const float MIN_SWIPE_DISTANCE_SQR = MIN_SWIPE_DISTANCE * MIN_SWIPE_DISTANCE;

    [SerializeField]
    private RectTransform rectTransform;
    [SerializeField]
    private RawImage rawImage;
    [SerializeField]
    private GameObject KeyboardGameObject;

    [InjectOptional]
    private IVrDevicePointer devicePointer;
    [Inject]
    private IVrHeadset headset;

    /// <summary>
    /// Set once the framework is ready; no input is processed before then.
    /// </summary>
    private bool Initialized;

    /// <summary>
    /// The Was* fields hold last frame's values so that press, release, enter and exit edges can be
    /// found.
    /// </summary>
    private bool WasPointerDown;
    private bool PointerDown;
    private bool WasHovering;
    private bool Hovering;
    private bool WasBackDown;

    private Vector2 LastPosition;
    /// <summary>
    /// Captured at the press: the page position, the raw mouse position used to measure swipe
    /// length, and the press time.
    /// </summary>
    private Vector2 PointerDownPosition;
    private Vector2 PointerDownSwipePosition;
    private long PointerDownTime;

    private void Update() {
        if (!Initialized && CinemaFramework.Instance.IsReady()) {
            Initialized = true;
            rawImage.texture = CinemaFramework.Instance.GetTexture();
            // The framework's back request opens the Oculus quit confirmation.
            CinemaFramework.Instance.GoBackCallback += GoBack;
        }

        if (Initialized)
        {
            ProcessInputs();
        }
    }

    private void ProcessInputs() {
        long now = (long)(Time.realtimeSinceStartup * 1000);
        // Starts from last frame's position, so a frame with no ray hit, or no device pointer at
        // all, reuses it.
        Vector2 currentPosition = LastPosition;
        // Swipe length is measured from the mouse position in screen pixels, not from the pointer
        // ray.
        Vector2 currentSwipePosition = Input.mousePosition;
        bool pointerIsDown = Input.GetMouseButton(0);
        bool backIsDown = Input.GetKey(KeyCode.Escape);

        if (devicePointer != null) {
            var t = rectTransform;
            // Brings the ray into the rect's local space, starting at the world hit point and
            // pointing along the pointer's forward direction.
            var localRay = new Ray(t.InverseTransformPoint(devicePointer.RayHitWorldPosition), t.InverseTransformDirection(devicePointer.PointerTransform.forward));
            var t_rect = t.rect;
            var t_rectBounds = new Bounds(t_rect.center, t_rect.size);
            float dist = 0.0f;
            if (t_rectBounds.IntersectRay(localRay, out dist)) {
                Vector2 hit = localRay.GetPoint(dist);
                // Normalises the hit across the rect, with y flipped so the top edge is 0. For
                // example, on a rect spanning x -50 to 50, a hit at x 0 gives 0.5.
                currentPosition.x = (hit.x - t_rect.x) / t_rect.width;
                currentPosition.y = 1.0f - (hit.y - t_rect.y) / t_rect.height;
            }
        }

        // Hover events are held back while the pointer is pressed, so the page sees only touch
        // events during a drag.
        if (Hovering && !WasHovering) {
            if (!WasPointerDown) {
                CinemaFramework.Instance.SendHoverEnter(now, currentPosition);
            }
        }
        else if (!Hovering && WasHovering) {
            if (!WasPointerDown) {
                CinemaFramework.Instance.SendHoverExit(now, currentPosition);
            }
            else if (!pointerIsDown) {
                PointerDown = false;
            }
        }
        else if (WasHovering && !WasPointerDown) {
            CinemaFramework.Instance.SendHoverMove(now, currentPosition);
        }

        // The press edge records the origins that later move, up and swipe events are measured
        // from.
        if (PointerDown && !WasPointerDown) {
            PointerDownTime = now;
            PointerDownPosition = currentPosition;
            PointerDownSwipePosition = currentSwipePosition;
            CinemaFramework.Instance.SendTouchDown(now, currentPosition);
        }
        else if (!PointerDown && WasPointerDown) {
            // For example, a 300-pixel rightward drag from page x 0.2 exceeds 100 pixels, so a
            // swipe ending at x 0.5 is sent along with the unscaled delta. A 50-pixel drag instead
            // sends a touch-up at x 0.25.
            Vector2 swipeDelta = currentSwipePosition - PointerDownSwipePosition;
            Vector2 swipeDeltaScaled = swipeDelta;
            swipeDeltaScaled.Scale(SwipeScale);
            Vector2 swipeAwayPosition = swipeDeltaScaled + PointerDownPosition;
            if (swipeDelta.sqrMagnitude > MIN_SWIPE_DISTANCE_SQR) {
                CinemaFramework.Instance.SendSwipe(PointerDownTime, now, PointerDownPosition, swipeAwayPosition, swipeDelta);
            }
            else {
                CinemaFramework.Instance.SendTouchUp(PointerDownTime, now, PointerDownPosition, swipeAwayPosition);
            }
        }
        else if (WasPointerDown) {
            // While the pointer is held, positions are reported relative to the press point, using
            // mouse travel rather than the ray hit.
            Vector2 swipeDelta = currentSwipePosition - PointerDownSwipePosition;
            swipeDelta.Scale(SwipeScale);
            Vector2 swipeAwayPosition = swipeDelta + PointerDownPosition;
            CinemaFramework.Instance.SendTouchMove(PointerDownTime, now, PointerDownPosition, swipeAwayPosition);
        }

        // Back fires once, when Escape is released.
        if (!backIsDown && WasBackDown) {
            CinemaFramework.Instance.SendBack(now);
        }

        // Saved last, so the next frame compares against this frame's final state.
        WasPointerDown = PointerDown;
        WasHovering = Hovering;
        WasBackDown = backIsDown;
        LastPosition = currentPosition;
    }

    /// <summary>
    /// IPointerClickHandler implementation
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerClick(PointerEventData eventData) {
        // Marks the event as used. Clicks send nothing, since touches come from ProcessInputs.
        eventData.Use();
    }

    /// <summary>
    /// IPointerDownHandler implementation
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerDown(PointerEventData eventData) {
        eventData.Use();
        PointerDown = true;
    }

    /// <summary>
    /// IPointerUpHandler implementation
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerUp(PointerEventData eventData) {
        eventData.Use();
        PointerDown = false;
    }

    /// <summary>
    /// IPointerEnterHandler implementation
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerEnter(PointerEventData eventData) {
        eventData.Use();
        Hovering = true;
    }

    /// <summary>
    /// IPointerExitHandler implementation
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerExit(PointerEventData eventData) {
        eventData.Use();
        Hovering = false;
    }

    private void GoBack() {
        OVRPlugin.ShowUI(OVRPlugin.PlatformUI.ConfirmQuit);
    }

    private void OnDestroy() {
        if (Initialized) {
            CinemaFramework.Instance.GoBackCallback -= GoBack;
        }
    }

    public class Factory : Zenject.Factory<VrWebView> {
    }
}

/*
 * Drives a look-around camera from touch. A one-finger drag rotates cameraTarget, a two-finger
 * pinch changes the field of view, and the field of view eases back into a resting band once the
 * pinch is over. Start removes the component on OVR, follows the optional magic-window signal to
 * enable or disable it, and suspends touch handling while the screen is fullscreen or
 * transitioning. A pinch sets a latch that blocks look rotation until every finger has lifted.
 */
using TaldeVik.Services.VrInput;
using TaldeVik.States;
using UniRx;
using UnityEngine;
using UnityEngine.XR;
using Zenject;

public partial class TouchLook : MonoBehaviour
{
    [SerializeField]
    private float sensitivityXEditor = 15;

    [SerializeField]
    private float sensitivityYEditor = 15;

    [SerializeField]
    private float sensitivityMobile = 400f;

    [SerializeField]
    private float timeTillCameraMoveEditor = 1;

    /// <summary>
    /// These timers track how long the mouse button has been held for the editor look path.
    /// </summary>
    private float buttonDownStartTime;
    private float buttonHeldDuration;

    [SerializeField]
    private float restingMinCameraFOV = 40.0f;

    [SerializeField]
    private float absoluteMinCameraFOV = 35.0f;

    [SerializeField]
    private float absoluteMaxCameraFOV = 70.0f;

    [SerializeField]
    private Transform cameraTarget;

    [SerializeField]
    private Camera cameraTargetZoom;

    /// <summary>
    /// While firstTouch is true, the next single-finger frame re-anchors lastMousePos, so the drag
    /// starts with zero delta instead of a jump.
    /// </summary>
    private bool firstTouch = true;
    private bool performTouchActions = true;

    private Quaternion lastHeadPose;
    private Quaternion lastRecordHeadPose;
    private Quaternion lastRecordTouchRotation;

    private const float backupSensitivityMobile = 0.12f;

    private bool touchHappened = false;
    public bool TouchHappened { get { return touchHappened; } }

    private Vector3 lastMousePos;

    /// <summary>
    /// Degrees of rotation per pixel of drag, set in Start.
    /// </summary>
    private float xRatio;
    private float yRatio;

    /// <summary>
    /// Set by a pinch and cleared only when no fingers remain.
    /// </summary>
    private bool zooming = false;

    [InjectOptional]
    private MagicWindowSignal magicWindowSignal;

    [Inject]
    private ScreenState screenState;

    [SerializeField]
    private float defaultMagicWindowFOV = 45;

    private void Start()
    {
        if (PlatformManager.IsOVR())
        {
            Destroy(this);
            return;
        }
        else if (magicWindowSignal != null)
        {
            magicWindowSignal.AsObservable
                .Subscribe(isMagicWindow =>
                {
                    enabled = isMagicWindow;
                })
                .AddTo(this);
        }

        lastRecordTouchRotation = lastRecordHeadPose = lastHeadPose = Quaternion.identity;

        cameraTargetZoom.fieldOfView = defaultMagicWindowFOV;

        // This fallback avoids dividing by a zero screen size.
        if (Screen.width == 0 || Screen.height == 0)
        {
            xRatio = 360.0f / 2048.0f;
            yRatio = 180.0f / 1536.0f;
        }
        else
        {
            // Dragging across the full width yaws 180° and across the full height pitches 90°: on
            // a 1080 px wide screen that is about 0.167° per pixel.
            xRatio = 180.0f / Screen.width;
            yRatio = 90.0f / Screen.height;
        }

        // Disable touching when going into fullscreen
        screenState.IsFullscreen
            .TakeUntilDestroy(this)
            .CombineLatest(screenState.IsTransitioning, (isFullscreen, isTransitioning) => !isFullscreen && !isTransitioning)
            .Subscribe(isEnabled => { performTouchActions = isEnabled; });

        // When touch handling turns back on with a finger already down, the anchor is re-set so
        // movement made while it was off is not applied as one jump.
        screenState.IsFullscreen
                .TakeUntilDestroy(this)
                .CombineLatest(screenState.IsTransitioning, (isFullscreen, isTransitioning) => !isFullscreen && !isTransitioning)
                .Where(isEnabled => isEnabled)
                .Where(_ => Input.touchCount > 0)
                .Subscribe(_ => { lastMousePos = Input.GetTouch(0).position; });
    }

    void Update()
    {
        if (performTouchActions)
        {
            // Perform touch look
            Vector2 rotation = new Vector2();
            if (Input.touchCount == 2)
            {
                PerformZoom();
                // firstTouch is set so that a finger left down after the pinch re-anchors before
                // any look is applied.
                firstTouch = true;
                zooming = true;
            }
            else if (zooming == false)
            {
                ElasticUnzoom();

                touchHappened = false;
                //LOOK
                if (Input.touchCount == 1)
                {
                    rotation = PerformTouchLook();
                    touchHappened = true;
                }
            }

            if (zooming == false)
            {
                // Pitch is applied in local space and yaw about world up, so yaw never tilts the
                // horizon. Pitch is then clamped to ±80° and roll is zeroed.
                cameraTarget.Rotate(rotation.y, 0, 0);

                cameraTarget.Rotate(Vector3.up, -rotation.x, Space.World);

                float x = ClampAngle(cameraTarget.localEulerAngles.x, -80, 80);

                cameraTarget.localEulerAngles = new Vector3(x, cameraTarget.localEulerAngles.y, 0);
            }
            else
            {
                // The latch clears only at zero touches, so a single finger left over from a pinch
                // does not rotate the camera.
                if (Input.touchCount == 0)
                {
                    zooming = false;
                }
            }
        }
    }

    private void PerformZoom()
    {
        var touchOne = Input.GetTouch(0);
        var touchTwo = Input.GetTouch(1);

        var touchOnePrevPos = touchOne.position - touchOne.deltaPosition;
        var touchTwoPrevPos = touchTwo.position - touchTwo.deltaPosition;

        var prevDist = (touchOnePrevPos - touchTwoPrevPos).magnitude;
        var currentDist = (touchOne.position - touchTwo.position).magnitude;

        // Fingers moving together give a positive value and widen the view: moving 20 px closer
        // adds 10° of field of view, and the result is clamped to the absolute 35–70° range.
        var distance = prevDist - currentDist;

        cameraTargetZoom.fieldOfView += distance * 0.5f;
        cameraTargetZoom.fieldOfView = Mathf.Clamp(cameraTargetZoom.fieldOfView, absoluteMinCameraFOV, absoluteMaxCameraFOV);
    }

    // Zoom back towards minimum when there isn't a touch
    private void ElasticUnzoom()
    {
        // Outside 40–65° the field of view moves 10% per frame toward restingMinCameraFOV, and
        // inside that band it is left alone. For example, 70 becomes 67, then 64.3, and then
        // stops.
        if (cameraTargetZoom.fieldOfView < 40)
        {
            // Zooming out
            cameraTargetZoom.fieldOfView = Mathf.Lerp(cameraTargetZoom.fieldOfView, restingMinCameraFOV, 0.1f);
        }
        else if (cameraTargetZoom.fieldOfView > 40 + 25)
        {
            cameraTargetZoom.fieldOfView = Mathf.Lerp(cameraTargetZoom.fieldOfView, restingMinCameraFOV, 0.1f);
        }
    }

    /// <summary>
    /// Handles camera rotation (using editor inputs)
    /// </summary>
    private Vector2 PerformTouchLookEditor(Vector2 rotation)
    {
        if (Input.GetMouseButtonDown(0))
        {
            buttonDownStartTime = Time.realtimeSinceStartup;
            buttonHeldDuration = 0f;
        }

        // Rotation comes from the mouse axes only after the button has been held longer than
        // timeTillCameraMoveEditor seconds; until then the rotation passed in is returned
        // unchanged.
        if (Input.GetMouseButton(0))
        {
            buttonHeldDuration = Time.realtimeSinceStartup - buttonDownStartTime; // how long button is held down

            if (buttonHeldDuration > timeTillCameraMoveEditor)
            {
                rotation.x = Input.GetAxis("Mouse X") * sensitivityXEditor;
                rotation.y = Input.GetAxis("Mouse Y") * sensitivityYEditor;
            }
        }

        return rotation;
    }

    private Vector2 PerformTouchLook()
    {
        // On a new or first touch the anchor is moved to the finger, so this frame's delta is
        // zero.
        if (firstTouch || Input.GetTouch(0).phase == TouchPhase.Began)
        {
            lastMousePos = Input.GetTouch(0).position;
            firstTouch = false;
        }

        // When the touch ends, the next touch is flagged to re-anchor.
        if (Input.GetTouch(0).phase == TouchPhase.Ended)
        {
            firstTouch = true;
        }

        var mousePos = (Vector3)Input.GetTouch(0).position;
        var delta = (Vector2)(mousePos - lastMousePos);

        var x = delta.x * xRatio;
        var y = delta.y * yRatio;

        lastMousePos = mousePos;

        return new Vector2(x, y);
    }

    private float ClampAngle(float angle, float min, float max)
    {
        // Euler angles come in 0–360, so angles near zero are made signed before clamping. For
        // example, 285 becomes -75 and is kept, while 275 becomes -85 and is clamped to -80.
        if (angle < 90 || angle > 270)
        {
            if (angle > 180)
            {
                angle -= 360;
            }
            if (max > 180)
            {
                max -= 360;
            }
            if (min > 180)
            {
                min -= 360;
            }
        }

        angle = Mathf.Clamp(angle, min, max);

        // Negative results are mapped back into 0–360, so -80 becomes 280.
        if (angle < 0)
        {
            angle += 360;
        }

        return angle;
    }
}

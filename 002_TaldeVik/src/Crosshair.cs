/*
 * Turns where a gaze ray or the mouse points into hover-start, hover-end and click events on
 * CrosshairListener components, and draws the cursor. LateUpdate calls MWCrosshairUpdate in
 * magic-window mode, which sorts mouse presses into taps and holds. Otherwise it calls
 * VRCrosshairUpdate, which casts from the head or controller, places the cursor at the nearest hit
 * and fires events through HandleObjectCollisions and HandleXRayCollisions. Each path uses a
 * single-hit ray on raycastLayerMask plus a pass-through RaycastAll on xRayLayerMask. The VR path
 * keeps showCrosshairListenerCount as a tally of hovered targets that want the cursor, and Update
 * fades the cursor toward that result.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Crosshair : MonoBehaviour
{
    /// <summary>
    /// When true, the cursor still follows the ray, but the tally never changes and no listener
    /// hears anything.
    /// </summary>
    public bool isDummy;

    [HideInInspector]
    public Transform controllerTransform;

    /// <summary>
    /// Alpha change per second while fading. At 60 fps each frame moves alpha by about 0.067, so a
    /// full fade takes roughly 15 frames.
    /// </summary>
    private const float FADE_SPEED = 4f;
    
    [SerializeField]
    private float maxDepth = 1000f;

    [SerializeField] private Transform cameraRig;
    [SerializeField] private Transform cardboardRig;

    /// <summary>
    /// Layers for the single nearest-hit ray that decides the selected object.
    /// </summary>
    [SerializeField]
    private LayerMask raycastLayerMask;
    /// <summary>
    /// Layers for the pass-through ray. Every collider it hits gets its own hover and click events.
    /// </summary>
    [SerializeField]
    private LayerMask xRayLayerMask;

    static int stringHash = Animator.StringToHash("Expand");
    /// <summary>
    /// Selected object from the previous update, compared against the new one to detect a change of
    /// selection.
    /// </summary>
    private Collider lastSelectedObject;
    /// <summary>
    /// Pass-through hits from the previous update, diffed against the new hits by CompareRayHits.
    /// </summary>
    private RaycastHit[] lastHits = new RaycastHit[0];
    /// <summary>
    /// How much the current selection added to showCrosshairListenerCount. It is subtracted again
    /// when the old selection cannot be looked up at hover end.
    /// </summary>
    private int lastSelectedListenerCount;

    [SerializeField]
    private Image image;
    [SerializeField]
    private Image outline;
    [SerializeField]
    private float alphaOutlineDivider;

    /// <summary>
    /// While true, Update skips the fade and the alpha set by SetAlwaysShow stays.
    /// </summary>
    [SerializeField]
    private bool alwaysShow;


    /// <summary>
    /// Hovered targets wanting the cursor visible. Each listener with showCrosshair adds one, and a
    /// collider with no listener adds one.
    /// </summary>
    private int showCrosshairListenerCount = 0;
    /// <summary>
    /// Target of the fade in Update. It is set in LateUpdate, so Update acts on the previous
    /// frame's result.
    /// </summary>
    private bool crosshairVisible = true;


    /// <summary>
    /// Selects which event PerformActionOnCollider fires. None fires nothing.
    /// </summary>
    enum ListenerCallbackTypes
    {
        None,
        OnClick,
        OnHoverStart,
        OnHoverEnd
    }

    void Start()
    {
        // Caps the frame rate at 60 and gives this canvas sorting order 1 so it draws above
        // canvases with lower orders.
        Application.targetFrameRate = 60;
        GetComponent<Canvas>().sortingOrder = 1;
        // Subscribed so that leaving VR mode ends all hovers. OnDestroy unsubscribes so the static
        // event keeps no reference to a destroyed crosshair.
        CardboardModeSelector.ModeChanged += ResetCrossHairHits;
    }

    void OnDestroy()
    {
        CardboardModeSelector.ModeChanged -= ResetCrossHairHits;
    }

    private void Update()
    {
        if (PlatformManager.instance.IsMagicWindow())
        {
            // Hide the crosshair (during MW)
            HideCursor();
            return;
        }

        if (!alwaysShow)
        {
            UpdateCursorFade();
        }
    }

    private void HideCursor()
    {
        Color newCursorColor = image.color;
        Color newOutlineColor = outline.color;
        newCursorColor.a = 0f;
        newOutlineColor.a = 0f;
        image.color = newCursorColor;
        outline.color = newOutlineColor;
    }

    /// <summary>
    /// Steps alpha toward visible or hidden once per frame. The 0.98 and 0.02 thresholds only stop
    /// the stepping, so alpha can end just past them; for example, 0.97 + 0.067 = 1.037.
    /// </summary>
    private void UpdateCursorFade()
    {
        Color newCursorColor = image.color;
        Color newOutlineColor = outline.color;
        float curAlpha = image.color.a;

        if (crosshairVisible && curAlpha < .98f)
        {
            newCursorColor.a = curAlpha + (FADE_SPEED * Time.deltaTime);
            newOutlineColor.a = (curAlpha + (FADE_SPEED * Time.deltaTime)) / alphaOutlineDivider;
            image.color = newCursorColor;
            outline.color = newOutlineColor;
        }
        else if (!crosshairVisible && curAlpha > 0.02f)
        {
            newCursorColor.a = curAlpha - (FADE_SPEED * Time.deltaTime);
            newOutlineColor.a = (curAlpha - (FADE_SPEED * Time.deltaTime)) / alphaOutlineDivider;
            image.color = newCursorColor;
            outline.color = newOutlineColor;
        }
    }
    
    /// <summary>
    /// Runs after every Update, so rays are cast from transforms already moved this frame.
    /// </summary>
    void LateUpdate()
    {
        if (PlatformManager.instance.IsMagicWindow())
        {
            MWCrosshairUpdate();
        }
        else
        {
            VRCrosshairUpdate();
        }
        
    }


    /// <summary>
    /// Fires hover start on the new object, then hover end on the old one, and keeps the tally in
    /// step. An old object that was destroyed or has no listeners gives back the amount it was
    /// credited. Example: A has two listeners, one with showCrosshair, so selecting A adds 1 and
    /// stores 1; if A is then destroyed, deselecting it subtracts that stored 1.
    /// </summary>
    void HandleObjectCollisions(Collider selectedObject)
    {
        MagicWindowActions MWActions = MagicWindowActions.VRMode;
        List<CrosshairListener> listeners = null;
        // True when the old object is a destroyed Unity object: it compares equal to null while
        // the reference is still set.
        bool lastObjectWasNull = lastSelectedObject == null && !ReferenceEquals(lastSelectedObject, null);
        // True when the selection changed or the old object was destroyed. Nothing happens while
        // the same object stays selected.
        bool objectsAreTheSame = selectedObject != lastSelectedObject || lastObjectWasNull;

        if (objectsAreTheSame)
        {
            // Snapshot so the amount added by the new selection can be stored in
            // lastSelectedListenerCount.
            int countBeforeHoverStart = showCrosshairListenerCount;
            // Handle hover start events
            if (selectedObject)
            {
                if (CrosshairListener.TryGetListener(selectedObject, out listeners))
                {
                    foreach (var listener in listeners)
                    {
                        listener.InvokeHoverStart(MWActions);
                        if (listener.showCrosshair)
                        {
                            showCrosshairListenerCount++;
                        }
                    }
                }
                else
                {
                    // A collider without listeners still shows the cursor.
                    showCrosshairListenerCount++;
                }
            }


            // Handle hover end events
            int newListenerCount = showCrosshairListenerCount - countBeforeHoverStart;
            if (lastSelectedObject != null || lastObjectWasNull)
            {
                if (lastSelectedObject != null && CrosshairListener.TryGetListener(lastSelectedObject, out listeners))
                {
                    foreach (var listener in listeners)
                    {
                        listener.InvokeHoverEnd(MWActions);
                        if (listener.showCrosshair)
                        {
                            showCrosshairListenerCount--;
                        }
                    }
                }
                else
                {
                    showCrosshairListenerCount -= lastSelectedListenerCount;
                }
            }
            lastSelectedListenerCount = newListenerCount;
        }

        lastSelectedObject = selectedObject;
    }

    /// <summary>
    /// Calls listenerAction once for each hit in newHits whose collider appears nowhere in oldHits;
    /// foundMatch stays true only in that case. Swapping the arguments yields the hits that were
    /// lost. Cost is newHits.Length times oldHits.Length comparisons.
    /// </summary>
    void CompareRayHits(RaycastHit[] newHits, RaycastHit[] oldHits, System.Action<Collider> listenerAction) // the delegate is perfect, since youve already done the rayhit duplicate comparison work by this point
    {
        for (int i = 0; i < newHits.Length; i++)
        {
            RaycastHit newHit = newHits[i];
            bool foundMatch = true;
            for (int j = 0; j < oldHits.Length; j++)
            {
                if (newHit.collider == oldHits[j].collider)
                {
                    foundMatch = false;
                    break;
                }
            }
            if (foundMatch)
            {
                listenerAction(newHit.collider);
            }
        }
    }

    /// <summary>
    /// Runs the diff both ways against lastHits. Newly hit colliders get hover start and raise the
    /// tally; lost ones get hover end and lower it, by the same per-listener or per-bare-collider
    /// rule as the selected object. On a release with anything hit, every listener on the selected
    /// object and on each pass-through hit gets a click.
    /// </summary>
    void HandleXRayCollisions(Collider selectedObject, RaycastHit[] xRayHits, bool isButtonPressed)
    {
        MagicWindowActions MWActionMode = MagicWindowActions.VRMode;
        // Get the new xRay hits that we didn't have before
        CompareRayHits(xRayHits, lastHits, (Collider newCollider) => {
            List<CrosshairListener> listeners;
            if (CrosshairListener.TryGetListener(newCollider, out listeners))
            {
                foreach (var listener in listeners)
                {
                    listener.InvokeHoverStart(MWActionMode);
                    if (listener.showCrosshair)
                    {
                        showCrosshairListenerCount += 1;
                    }
                }
            }
            else
            {
                showCrosshairListenerCount += 1;
            }
        });

        // Get the lost xRay hits that we no longer have
        CompareRayHits(lastHits, xRayHits, (Collider newCollider) => {
            List<CrosshairListener> listeners;
            if (CrosshairListener.TryGetListener(newCollider, out listeners))
            {
                foreach (var listener in listeners)
                {
                    listener.InvokeHoverEnd(MWActionMode);
                    if (listener.showCrosshair)
                    {
                        showCrosshairListenerCount -= 1;
                    }
                }
            }
            else
            {
                showCrosshairListenerCount -= 1;
            }
        });

        // See if we have an interactive listener
        bool hasInteractiveListener = (selectedObject != null) || xRayHits.Length > 0;

        // Invoke Click on all listeners waiting
        if (hasInteractiveListener && isButtonPressed)
        {
            List<CrosshairListener> listeners;
            if (selectedObject != null && CrosshairListener.TryGetListener(selectedObject, out listeners))
            {
                for (int i = 0; i < listeners.Count; i++)
                {
                    listeners[i].InvokeClick(MWActionMode);
                }
            }
            foreach (var hit in xRayHits)
            {
                if (CrosshairListener.TryGetListener(hit.collider, out listeners))
                {
                    for (int i = 0; i < listeners.Count; i++)
                    {
                        listeners[i].InvokeClick(MWActionMode);
                    }
                }
            }
        }

        lastHits = xRayHits;
    }

    /// <summary>
    /// Turning it on forces both alphas to 1 at once. Turning it off leaves alpha as it is, and
    /// Update fades it from there.
    /// </summary>
    public void SetAlwaysShow(bool alwaysShow)
    {
        this.alwaysShow = alwaysShow;
        
        if (alwaysShow)
        {
            Color baseColor = image.color;
            Color outlineColor = outline.color;
            baseColor.a = outlineColor.a = 1;
            image.color = baseColor;
            outline.color = outlineColor;
        }
    }

    /// <summary>
    /// On leaving VR mode, passes an empty selection and no hits so every current hover gets its
    /// hover end and the tally is released. It then clears the stored selection, hits and credit so
    /// nothing carries into magic-window mode.
    /// </summary>
    public void ResetCrossHairHits(bool isVRMode)
    {
        // Reset last selected object
        if (!isVRMode)
        {
            HandleObjectCollisions(null);
            HandleXRayCollisions(null, new RaycastHit[0], false);
            lastSelectedObject = null;
            lastHits = new RaycastHit[0];
            lastSelectedListenerCount = 0;
        }
    }

    /// <summary>
    /// Fires one event type on every listener of a collider. A null collider, or one with no
    /// listeners, does nothing.
    /// </summary>
    private void PerformActionOnCollider(ListenerCallbackTypes callbackType, Collider targetCollider, MagicWindowActions MWActions)
    {
        List<CrosshairListener> listeners;
        if (targetCollider != null && CrosshairListener.TryGetListener(targetCollider, out listeners))
        {
            for (int i = 0; i < listeners.Count; i++)
            {
                switch (callbackType)
                {
                    case ListenerCallbackTypes.OnClick:
                        listeners[i].InvokeClick(MWActions);
                        break;
                    case ListenerCallbackTypes.OnHoverStart:
                        listeners[i].InvokeHoverStart(MWActions);
                        break;
                    case ListenerCallbackTypes.OnHoverEnd:
                        listeners[i].InvokeHoverEnd(MWActions);
                        break;
                }
            }
        }
    }

    [SerializeField]
    private float tapTimeWindow = 0.2f;
    private float tapStartTime;

    [SerializeField]
    private float tapDistanceAllowed = 40f;
    private Vector2 tapStartLocation;

    /// <summary>
    /// Set once the press has lasted tapTimeWindow, and cleared on that release.
    /// </summary>
    private bool buttonWasHeld = false;
    /// <summary>
    /// Pass-through hits and selected object captured when a hold begins. Hold hover events go to
    /// these, not to whatever is under the cursor later.
    /// </summary>
    RaycastHit[] heldSelectedHits = new RaycastHit[0];
    Collider heldSelectedObject;


    /// <summary>
    /// Targets that already received hold hover start, so it is sent once per hold and hover end
    /// goes to the same set.
    /// </summary>
    RaycastHit[] lastHeldHits = new RaycastHit[0];
    Collider lastHeldObject;
    /// <summary>
    /// Reads the left mouse button and sorts each press into a tap or a hold. With the defaults of
    /// 0.2 s and 40 px: press at 1.00 s and release at 1.15 s, 10 px away, is a tap, giving a click
    /// and then gaze hover changes. Still down at 1.20 s becomes a hold, giving hold hover start to
    /// what was under the cursor and hold hover end on release. Released at 1.10 s but 60 px away
    /// is neither.
    /// </summary>
    void MWCrosshairUpdate()
    {
        // Let the update call know not to show the crosshair unless something tells us we can
        crosshairVisible = false;
        
        Ray mouseRay = Camera.main.ScreenPointToRay(Input.mousePosition);

        bool isButtonUp = Input.GetMouseButtonUp(0);
        bool isButtonDown = Input.GetMouseButtonDown(0);
        bool isButtonPressed = Input.GetMouseButton(0);

        bool isHeldClick = false;
        bool isPressed = false;
        bool isReleased = false;
        bool isHolding = false;

        if (isButtonDown)
        {
            tapStartTime = Time.realtimeSinceStartup;
            tapStartLocation = Input.mousePosition;
        }

        if (isButtonPressed && Time.realtimeSinceStartup - tapStartTime >= tapTimeWindow) // The frame you've held down long enough to trigger it
        {
            buttonWasHeld = true;
        }

        if (isButtonUp && (Time.realtimeSinceStartup - tapStartTime < tapTimeWindow) && Vector2.Distance(Input.mousePosition, tapStartLocation) < tapDistanceAllowed)
        {
            isPressed = true;
            isReleased = true;
        }

        // Release ending a hold. buttonWasHeld is cleared in the same step, which is the pair the
        // hold-end branch below checks for.
        if (isButtonUp && buttonWasHeld)
        {
            isHeldClick = true;
            buttonWasHeld = false;
        }

        // True on every frame of a hold and on the frame it is released.
        isHolding = isHeldClick || buttonWasHeld;


        RaycastHit raycastHit;
        Collider selectedObject = null;

        // Don't interact if we're over a UI element
        if (EventSystem.current.IsPointerOverGameObject() && !isHeldClick)
        {
            // The release of a hold is let through even over UI so its hover end is still sent.
            // This early return also skips the tally reset at the end.
            return;
        }

        if (Physics.Raycast(mouseRay, out raycastHit, maxDepth, raycastLayerMask.value))
        {
            selectedObject = raycastHit.collider;
        }

        RaycastHit[] mouseRayHits = Physics.RaycastAll(mouseRay, maxDepth, xRayLayerMask);

        // Captured on the first held frame that has something under the cursor, and fixed until
        // the hold ends.
        if (buttonWasHeld && heldSelectedObject == null)
        {
            heldSelectedObject = selectedObject;
        }

        if (buttonWasHeld && heldSelectedHits.Length == 0)
        {
            heldSelectedHits = mouseRayHits;
        }


        // A tap clicks the selected object and every pass-through hit with the Tap action.
        if (isPressed)
        {
            PerformActionOnCollider(ListenerCallbackTypes.OnClick, selectedObject, MagicWindowActions.Tap);
            foreach (RaycastHit hit in mouseRayHits)
            {
                PerformActionOnCollider(ListenerCallbackTypes.OnClick, hit.collider, MagicWindowActions.Tap);
            }
        }

        // A tap also moves the gaze hover: hover start on the new selection, hover end on the old,
        // then the same diff for pass-through hits. Between taps the hover state does not follow
        // the mouse.
        if (isReleased)
        {
            bool lastObjectWasNull = lastSelectedObject == null && !ReferenceEquals(lastSelectedObject, null);
            bool objectsAreTheSame = selectedObject != lastSelectedObject || lastObjectWasNull;

            if (objectsAreTheSame)
            {
                PerformActionOnCollider(ListenerCallbackTypes.OnHoverStart, selectedObject, MagicWindowActions.Gaze);
                if (lastSelectedObject != null || lastObjectWasNull)
                {
                    PerformActionOnCollider(ListenerCallbackTypes.OnHoverEnd, lastSelectedObject, MagicWindowActions.Gaze);
                }
            }

            lastSelectedObject = selectedObject;

            // XRay, the same as above
            CompareRayHits(mouseRayHits, lastHits, (Collider newCollider) => {
                PerformActionOnCollider(ListenerCallbackTypes.OnHoverStart, newCollider, MagicWindowActions.Gaze);
            });
            CompareRayHits(lastHits, mouseRayHits, (Collider newCollider) => {
                PerformActionOnCollider(ListenerCallbackTypes.OnHoverEnd, newCollider, MagicWindowActions.Gaze);
            });

            lastHits = mouseRayHits;
        }

        // The Hold Logic
        if (isHolding)
        {
            // While held, hover start is sent once to the captured object and once to each
            // captured pass-through hit.
            if (buttonWasHeld && !isHeldClick)
            {
                if (lastHeldObject == null && heldSelectedObject)
                {
                    PerformActionOnCollider(ListenerCallbackTypes.OnHoverStart, heldSelectedObject, MagicWindowActions.Hold);
                    lastHeldObject = heldSelectedObject;
                }

                if (lastHeldHits.Length == 0 && heldSelectedHits.Length > 0)
                {
                    for (int i = 0; i < heldSelectedHits.Length; i++)
                    {
                        PerformActionOnCollider(ListenerCallbackTypes.OnHoverStart, heldSelectedHits[i].collider, MagicWindowActions.Hold);
                    }
                    lastHeldHits = heldSelectedHits;
                }
            }

            // On the release frame, hover end goes to what received hold hover start, and the
            // captured targets are cleared for the next hold.
            if (isHeldClick && !buttonWasHeld)
            {
                if (lastHeldObject != null)
                {
                    PerformActionOnCollider(ListenerCallbackTypes.OnHoverEnd, lastHeldObject, MagicWindowActions.Hold);
                    lastHeldObject = heldSelectedObject = null;
                }

                if (lastHeldHits != null && lastHeldHits.Length > 0)
                {
                    for (int i = 0; i < lastHeldHits.Length; i++)
                    {
                        PerformActionOnCollider(ListenerCallbackTypes.OnHoverEnd, lastHeldHits[i].collider, MagicWindowActions.Hold);
                    }
                    lastHeldHits = new RaycastHit[0];
                    heldSelectedHits = new RaycastHit[0];
                }
            }
        }

        showCrosshairListenerCount = 0; // Reset this every frame, as the Hover End stuff will control the show state for this update
    }

    /// <summary>
    /// Casts from the head or controller and finds the cursor's end point, then fires events unless
    /// isDummy. It finishes by placing the cursor and deciding visibility from the tally.
    /// </summary>
    void VRCrosshairUpdate()
    {
        // The GvrEye under cardboardRig on Cardboard, otherwise the Camera under cameraRig.
        if (controllerTransform == null)
        {
            if (PlatformManager.instance.IsCardboard())
            {
                controllerTransform = cardboardRig.GetComponentInChildren<GvrEye>().transform;
            }
            else
            {
                controllerTransform = cameraRig.GetComponentInChildren<Camera>().transform;
            }
        }

        Vector3 origin = controllerTransform.position;
        Vector3 direction = controllerTransform.forward;

        RaycastHit raycastHit;
        Collider selectedObject = null;
        bool cameraHitSomething = false;

        // Default end point 100 units along the ray, used when nothing is hit.
        Vector3 endPoint = origin + (direction.normalized * 100);

        Ray controllerRay = new Ray(origin, direction);

        if (Physics.Raycast(controllerRay, out raycastHit, maxDepth, raycastLayerMask.value))
        {
            selectedObject = raycastHit.collider;
            endPoint = raycastHit.point;
            cameraHitSomething = true;
        }

        // Don't send outputs if we're using the dummy "player" crosshair that just does position calculations for UI elements
        if (!isDummy)
        {
            RaycastHit[] rayCastAllHits = Physics.RaycastAll(controllerRay, maxDepth, xRayLayerMask);

            // Moves the end point to the nearest pass-through hit when it is closer than the
            // selected hit; squared distances keep the same order. With no selected hit the
            // starting distance is infinity, so the nearest pass-through hit always wins.
            if (rayCastAllHits.Length > 0)
            {
                cameraHitSomething = true;
                Vector3 shortestDistancePoint = endPoint == Vector3.zero ? Vector3.one * Mathf.Infinity : endPoint;
                float shortestDistance = selectedObject != null ? (endPoint - origin).sqrMagnitude : Mathf.Infinity;
                foreach (RaycastHit hit in rayCastAllHits)
                {
                    // Distance is measured from the ray origin.
                    float distancetoCollider = (hit.point - origin).sqrMagnitude;
                    if (distancetoCollider < shortestDistance)
                    {
                        shortestDistancePoint = hit.point;
                        shortestDistance = distancetoCollider;
                    }
                }
                endPoint = shortestDistancePoint;
            }

            HandleObjectCollisions(selectedObject);
            // A click is a release of Submit or Tap on this frame.
            HandleXRayCollisions(selectedObject, rayCastAllHits, Input.GetButtonUp("Submit") || Input.GetButtonUp("Tap"));
        }


        // Update cursor position and scale
        transform.position = endPoint;

        // Aligns the cursor plane square to the camera's view direction.
        transform.forward = -Camera.main.transform.forward;

        // Scales with distance so the cursor keeps the same on-screen size: 5 units away gives
        // 0.001, and 50 units gives 0.01.
        transform.localScale = Vector3.one * Vector3.Distance(endPoint, Camera.main.transform.position) * .0002f;

        // Check for bad values and set state accordingly
        if (showCrosshairListenerCount < 0)
        {
            // A negative tally means more removals than additions were counted. It is logged and
            // clamped so the cursor can still show.
            Debug.LogError("CrosshairListenerCount is negative: " + showCrosshairListenerCount);
            showCrosshairListenerCount = 0;
        }
        // Visible only while at least one hovered target wants the cursor; Update fades toward
        // this.
        crosshairVisible = showCrosshairListenerCount > 0;
    }    
}

/*
 * Places and fades a world-space crosshair along the device pointer ray. Each Update handles
 * visibility: in magic-window mode it hides both images, and otherwise it fades them toward
 * crosshairVisible unless alwaysShow is set. LateUpdate then moves the crosshair. In VR mode it
 * goes to a raycast hit point or to the pointer's current target, faces the camera and is scaled
 * by distance, and crosshairVisible is recomputed for the next Update.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace TaldeVik.Crosshair
{
    public class Crosshair : MonoBehaviour
    {
        [SerializeField]
        float maxDepth = 1000f;

        [SerializeField]
        LayerMask raycastLayerMask;

        [SerializeField]
        LayerMask xRayLayerMask;

        public bool isDummy = false;
        
        [Inject]
        TaldeVik.Services.VrInput.IVrDevicePointer devicePointer;
        
        [Inject]
        Services.VrInput.MagicWindowSignal magicWindowSignal;
        
        [Inject]
        Services.VrInput.IVrHeadset headset;
                
        [SerializeField]
        Image image;

        [SerializeField]
        Image outline;

        [SerializeField]
        float alphaOutlineDivider;

        static int stringHash = Animator.StringToHash("Expand");

        [SerializeField]
        bool alwaysShow;

        /// <summary>
        /// Set by SkipMWCrosshairDetectionThisFrame and cleared at the end of every LateUpdate, so
        /// it lasts at most one frame.
        /// </summary>
        static bool skipMWDetection = false;

        public static bool gazeSupported = true;

        #region Hover
        Collider lastSelectedObject;

        //Listeners
        int lastSelectedListenerCount = 0;

        RaycastHit[] lastHits = new RaycastHit[0];

        bool crosshairVisible = true;

        #endregion Hover

        /// <summary>
        /// Must stay at zero or above. VRCrosshairUpdate logs and resets a negative value, and any
        /// positive count keeps the crosshair visible.
        /// </summary>
        int showCrosshairListenerCount = 0;

        /// <summary>
        /// Alpha units per second. At 60 fps one step is about 0.067, so a full fade takes roughly
        /// a quarter of a second.
        /// </summary>
        private const float FADE_SPEED = 4f;

        #region Tapping

        float tapStartTime;

        Vector2 tapStartLocation;

        [SerializeField]
        float tapTimeWindow = 0.2F;

        [SerializeField]
        float holdTimeWindow = 0.01F;

        bool buttonWasHeld;

        Collider heldSelectedObject;

        Collider lastHeldObject;

        [SerializeField]
        float tapDistanceAllowed = 40f;

        RaycastHit[] heldSelectedHits = new RaycastHit[0];

        RaycastHit[] lastHeldHits = new RaycastHit[0];

        #endregion Tapping

        /// <summary>
        /// When accessed, makes crosshair detection skipped until next frame.
        /// </summary>
        public static void SkipMWCrosshairDetectionThisFrame()
        {
            skipMWDetection = true;
        }
        
        // Start is called before the first frame update
        void Start()
        {
            // Caps the whole application at 60 fps. This needs a Canvas on the same GameObject,
            // which is then drawn above sorting order 0.
            Application.targetFrameRate = 60;
            GetComponent<Canvas>().sortingOrder = 1;
        }

        // Update is called once per frame
        void Update()
        {
            // Magic-window mode forces both images transparent every frame. Otherwise alpha fades
            // toward crosshairVisible unless alwaysShow pins it.
            if (headset.IsMagicWindow)
            {
                HideCursor();
                return;
            }

            if (!alwaysShow)
            {
                UpdateCursorFade();
            }
        }

        void HideCursor()
        {
            Color imageColor = image.color;
            Color outlineColor = outline.color;

            imageColor.a = 0;
            outlineColor.a = 0;

            image.color = imageColor;
            outline.color = outlineColor;
        }

        void UpdateCursorFade()
        {
            Color imageColor = image.color;
            Color outlineColor = outline.color;
            float a = image.color.a;

            // Alpha steps only while it is below 0.98 or above 0.02, so it stops near the ends.
            // The outline follows at the image alpha divided by alphaOutlineDivider, for example
            // 0.5 with a divider of 2.
            if (crosshairVisible == true && a < 0.98f)
            {
                imageColor.a = a + FADE_SPEED * Time.deltaTime;
                outlineColor.a = (a + FADE_SPEED * Time.deltaTime) / alphaOutlineDivider;
                image.color = imageColor;
                outline.color = outlineColor;
            } else if (crosshairVisible == false && a > 0.02f)
            {
                imageColor.a = a - FADE_SPEED * Time.deltaTime;
                outlineColor.a = (a - FADE_SPEED * Time.deltaTime) / alphaOutlineDivider;
                image.color = imageColor;
                outline.color = outlineColor;
            }
        }

        void LateUpdate()
        {
            // LateUpdate runs after all Update calls of the frame, so the pointer pose read here
            // is this frame's.
            if (headset.IsMagicWindow)
            {
                MWCrosshairUpdate();
            } else
            {
                VRCrosshairUpdate();
            }

            skipMWDetection = false;
        }

        /// <summary>
        /// Calls listenerAction for each collider in newHits that no entry of oldHits has. A
        /// collider that appears twice in newHits is reported twice.
        /// </summary>
        private void CompareRayHits(RaycastHit[] newHits, RaycastHit[] oldHits, Action<Collider> listenerAction)
        {
            for (int i = 0; i < newHits.Length; i++)
            {
                RaycastHit hit = newHits[i];
                bool freshAction = true;

                for (int j = 0; j < oldHits.Length; j++)
                {
                    if (hit.collider == oldHits[j].collider)
                    {
                        freshAction = false;
                        break;
                    }
                }

                if (freshAction)
                {
                    listenerAction(hit.collider);
                }
            }
        }

        public void SetAlwaysShow(bool alwaysShow)
        {
            this.alwaysShow = alwaysShow;

            // Turning it on sets both alphas to 1 at once. Turning it off leaves the alpha
            // unchanged and lets the next UpdateCursorFade move it.
            if (alwaysShow)
            {
                Color imageColor = image.color;
                Color outlineColor = outline.color;

                imageColor.a = outlineColor.a = 1f;

                image.color = imageColor;
                outline.color = outlineColor;
            }
        }

        void MWCrosshairUpdate()
        {
        }

        /// <summary>
        /// On leaving VR, forgets the hovered object and its hits.
        /// </summary>
        public void ResetCrossHairHits(bool isVRMode)
        {
            if (!isVRMode)
            {
                lastSelectedObject = null;
                lastHits = new RaycastHit[0];
                lastSelectedListenerCount = 0;
            }
        }

        private void VRCrosshairUpdate()
        {
            // Determine destination using default positive Z
            Vector3 position = devicePointer.PointerTransform.position;
            Vector3 forward = devicePointer.PointerTransform.forward;
            bool hitValid = false;

            // Fallback point: 100 units along the pointer when nothing on raycastLayerMask is hit
            // within maxDepth.
            Vector3 destination = position + (forward.normalized * 100f);
            RaycastHit hit;

            var ray = new Ray(position, forward);
            Collider hitCollider = null;
            if (Physics.Raycast(ray, out hit, maxDepth, raycastLayerMask.value))
            {
                hitCollider = hit.collider;
                destination = hit.point;
                hitValid = true;
            }

            //Overwrite if xray
            if (!isDummy)
            {
                // X-ray layers are tested with RaycastAll. Because closestHit starts at infinity
                // and hits is non-empty, the nearest x-ray hit always replaces destination, even
                // when the regular raycast hit was nearer.
                RaycastHit[] hits = Physics.RaycastAll(ray, maxDepth, xRayLayerMask);
                if (hits.Length > 0)
                {
                    hitValid = true;
                    // default to no hit point from raycast pick to infinite, then find shortest distance hit pos from all hit pos.
                    // if ray cast ignored hits otherwise supply dummy vector to start.
                    Vector3 closestDestination = destination == Vector3.zero ? Vector3.one * float.PositiveInfinity : destination;
                    float closestHit = float.PositiveInfinity;

                    foreach (RaycastHit h in hits)
                    {
                        float distanceSqr = (h.point - position).sqrMagnitude;
                        if (distanceSqr < closestHit)
                        {
                            closestDestination = h.point;
                            closestHit = distanceSqr;
                        }
                    }

                    destination = closestDestination;
                }
            }

            // A current pointee takes precedence over both raycasts, using the pointer's own hit
            // position.
            if (devicePointer.CurrentPointee != null)
            {
                destination = devicePointer.RayHitWorldPosition;
            }

            transform.position = destination;
            // Turns the crosshair back toward the headset.
            transform.forward = -headset.Camera.transform.forward;

            // Scale grows linearly with distance, so the on-screen size stays the same; 100 units
            // away gives 0.02.
            transform.localScale = Vector3.one * Vector3.Distance(destination, Camera.main.transform.position) * 0.0002f;

            if (showCrosshairListenerCount < 0)
            {
                Debug.LogError("CrosshairListenerCount is negative: " + showCrosshairListenerCount);
                showCrosshairListenerCount = 0;
            }

            // Visible while any listener count is held or the pointer has a pointee; Update fades
            // toward this value.
            crosshairVisible = showCrosshairListenerCount > 0 || devicePointer.CurrentPointee != null;
        }
        
        private enum ListenerCallbackTypes
        {
            None,
            OnClick,
            OnHoverStart,
            OnHoverEnd
        }
    }
}

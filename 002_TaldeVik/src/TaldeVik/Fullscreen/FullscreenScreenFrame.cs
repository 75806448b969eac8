/*
 * Describes a rectangle in a screen transform's local space and passes fullscreen state changes on
 * to an optional FullscreenController. In Start, if a controller was injected, the screen's base
 * scale is recorded. EnableFullscreen or DisableFullscreen is then called with this frame each
 * time IsFullscreen emits true or false. Leaving a Photon room dispatches a quick 0.1 s exit from
 * fullscreen. Min, Max and Center give world-space positions of the frame, and the selection gizmo
 * draws them in the editor.
 */
using System;
using TaldeVik.Multiplayer;
using TaldeVik.States;
using Redux;
using UniRx;
using UnityEngine;
using Zenject;

namespace TaldeVik.Fullscreen
{
    public class FullscreenScreenFrame : MonoBehaviour
    {
        /// <summary>
        /// Serializable so the rect, rotation and target transform can be set in the inspector; the
        /// base scales are hidden from it, and Start fills baseScreenScale.
        /// </summary>
        [Serializable]
        public class ScreenFrame
        {
            public Rect rect;
            public Vector3 frameRotation;
            public Transform screenTransform;

            [HideInInspector]
            public Vector3 baseScreenScale;

            [HideInInspector]
            public Vector3 baseBackdropScale;
        }

        [SerializeField]
        public ScreenFrame screenFrame;

        public Vector3 Min
        {
            get
            {
                // The rect corner is used as a local point with z=0, rotated by frameRotation,
                // then mapped to world space by screenTransform, so that transform's position,
                // rotation and scale all apply.
                var rotation = Quaternion.Euler(screenFrame.frameRotation);
                return screenFrame.screenTransform.TransformPoint(rotation * screenFrame.rect.min);
            }
        }

        public Vector3 Max
        {
            get
            {
                var rotation = Quaternion.Euler(screenFrame.frameRotation);
                return screenFrame.screenTransform.TransformPoint(rotation * screenFrame.rect.max);
            }
        }

        /// <summary>
        /// Midpoint of the two world-space corners.
        /// </summary>
        public Vector3 Center => Vector3.Lerp(Min, Max, 0.5f);
        public DG.Tweening.Sequence FrameSequence { get; set; }

        [InjectOptional]
        private FullscreenController screenController;

        [Inject] private ScreenState screenState;
        [Inject] private Store store;

        private void Start()
        {
            // Without a controller nothing is subscribed and the room-left handler is never added;
            // removing it in OnDestroy is then a no-op.
            if (screenController == null)
            {
                return;
            }
            screenFrame.baseScreenScale = screenFrame.screenTransform.localScale;

            // IsFullscreen is a BoolReactiveProperty, which sends its current value on subscribe,
            // so one of the two controller methods runs right away.
            screenState.IsFullscreen
                .Where(isFullscreen => isFullscreen)
                .TakeUntilDestroy(this)
                .Subscribe(_ => screenController.EnableFullscreen(this));

            screenState.IsFullscreen
                .Where(isFullscreen => !isFullscreen)
                .TakeUntilDestroy(this)
                .Subscribe(_ => screenController.DisableFullscreen(this));

            PhotonNetworkEventDispatcher.onLeftRoom += HandleLeftRoom;
        }

        private void HandleLeftRoom()
        {
            store.Dispatch(new States.ScreenActions.SetIsFullscreenWithTimer
            {
                IsFullscreen = false,
                TransitionTime = TimeSpan.FromSeconds(0.1f)
            });
        }

        private void OnDestroy()
        {
            PhotonNetworkEventDispatcher.onLeftRoom -= HandleLeftRoom;
        }

        private void OnDrawGizmosSelected()
        {
            if (screenFrame.screenTransform != null)
            {
                var min = Min;
                var max = Max;

                // Only x and y of the world corners are kept, so the outline is drawn in the z=0
                // plane even if the frame lies elsewhere.
                var pointA = new Vector3(min.x, min.y);
                var pointB = new Vector3(max.x, min.y);
                var pointC = new Vector3(min.x, max.y);
                var pointD = new Vector3(max.x, max.y);

                Gizmos.DrawLine(pointA, pointB);
                Gizmos.DrawLine(pointB, pointD);
                Gizmos.DrawLine(pointD, pointC);
                Gizmos.DrawLine(pointC, pointA);

                Gizmos.color = Color.red;
                Gizmos.DrawWireSphere(pointA, 1);

                // Red spheres mark the min corner and the screen transform's origin; the colour is
                // set back to white afterwards.
                Gizmos.DrawWireSphere(screenFrame.screenTransform.TransformPoint(Vector3.zero),1);
                Gizmos.color = Color.white;
            }
        }
    }
}

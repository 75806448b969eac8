/*
 * Animates a screen frame into and out of fullscreen view for a VR headset camera using DOTween
 * sequences. Entering runs two halves back to back: first the camera's parent turns toward the
 * frame centre while the field of view narrows, then the screen scales up to fill the camera
 * frustum. Leaving scales the screen back to its base size while the field of view widens. Each
 * half lasts half of ScreenState.TransitionTime.
 */
using DG.Tweening;
using TaldeVik.Services.VrInput;
using TaldeVik.States;
using UnityEngine;
using Zenject;

namespace TaldeVik.Fullscreen
{
    public class FullscreenController
    {
        [Inject]
        IVrHeadset headset;

        /// <summary>
        /// Sequence of the last DisableFullscreen call, shared by all frames, so a new disable
        /// kills any earlier one, whichever frame that one animated.
        /// </summary>
        Sequence currentSequence;

        const float FullscreenFOV = 45.0f;
        const float DisabledFOV = 50.0f;

        public void EnableFullscreen(FullscreenScreenFrame frame)
        {
            // Kill(false) stops the running tween without jumping it to its end state, so a new
            // enable starts from wherever the screen and camera currently are.
            if (frame.FrameSequence != null)
            {
                frame.FrameSequence.Kill(false);
            }

            frame.FrameSequence = DOTween.Sequence();

            frame.FrameSequence.Append(CreatePrepareCameraSequence(headset.Camera, headset.Camera.transform.parent, frame.Center, FullscreenFOV));
            frame.FrameSequence.Append(CreateScaleScreenToCameraSequence(frame, headset.Camera));

            frame.FrameSequence.Play();
        }

        public void DisableFullscreen(FullscreenScreenFrame frame)
        {
            if (frame != null)
            {
                if (frame.FrameSequence != null)
                {
                    frame.FrameSequence.Kill(false);
                }

                if (currentSequence != null)
                {
                    currentSequence.Kill(false);
                }

                currentSequence = DOTween.Sequence();

                var time = ScreenState.TransitionTime.Seconds / 2.0f;

                currentSequence.Append(frame.screenFrame.screenTransform.DOScale(frame.screenFrame.baseScreenScale, time));
                currentSequence.Join(headset.Camera.DOFieldOfView(DisabledFOV, time));

                currentSequence.Play();
            }
        }

        static Sequence CreatePrepareCameraSequence(Camera targetCamera, Transform rotatedTransform, Vector3 targetPosition, float targetFOV)
        {
            var time = ScreenState.TransitionTime.Seconds / 2.0f;

            var sequence = DOTween.Sequence();

            sequence.Append(targetCamera.DOFieldOfView(targetFOV, time));
            sequence.Join(rotatedTransform.DOLookAt(targetPosition, time, AxisConstraint.None, Vector3.up));

            return sequence;
        }

        static Sequence CreateScaleScreenToCameraSequence(FullscreenScreenFrame frame, Camera usedCamera)
        {
            var screenTransform = frame.screenFrame.screenTransform;

            // calculate real size

            var min = frame.Min;
            var max = frame.Max;

            var screenAspect = (max.x - min.x) / (max.y - min.y);

            var cameraAspect = usedCamera.aspect;
            var cameraFov = usedCamera.fieldOfView;

            Vector3[] corners = new Vector3[4];

            // need to manually set fov to FullscreenFov because currently popup existing camera is animating field of view
            usedCamera.fieldOfView = FullscreenFOV;

            // Frustum corners at the screen's distance from the camera, in camera-local space;
            // index 0 is bottom-left and index 2 is top-right.
            usedCamera.CalculateFrustumCorners(new Rect(new Vector2(0, 0), new Vector2(1, 1)), Vector3.Distance(screenTransform.position, usedCamera.transform.position),
                Camera.MonoOrStereoscopicEye.Mono, corners);

            usedCamera.fieldOfView = cameraFov;

            var leftDown = corners[0];
            var rightUp = corners[2];

            var delta = max.x - min.x;
            var deltaFrustum = rightUp.x - leftDown.x;
            float widthRatio = Mathf.Abs(deltaFrustum / delta);

            delta = max.y - min.y;
            deltaFrustum = rightUp.y - leftDown.y;
            var heightRatio = Mathf.Abs(deltaFrustum / delta);

            // Fit the screen inside the view: a screen wider than the camera is limited by width,
            // otherwise by height. Example: a 2x1 screen (aspect 2), camera aspect 1.5 and a 3x2
            // frustum give widthRatio 1.5 and heightRatio 2; since 2 > 1.5 the ratio 1.5 is used,
            // so the screen becomes 3x1.5 and fits within 3x2.
            var vertical = screenAspect > cameraAspect;
            var resultRatio = vertical ? widthRatio : heightRatio;

            var toScale = screenTransform.localScale * resultRatio;
            toScale.z = 0.0f;

            var sequence = DOTween.Sequence();
            sequence.Append(screenTransform.DOScale(toScale, ScreenState.TransitionTime.Seconds / 2.0f));

            return sequence;
        }
    }
}

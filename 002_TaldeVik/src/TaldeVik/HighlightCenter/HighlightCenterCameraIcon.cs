/*
 * Places one clickable camera marker for a single angle at that angle's camera coordinates. A
 * click makes that angle current in the shared state, and the marker stops taking clicks while its
 * own angle is current.
 */
using System;
using TaldeVik.Core;
using TaldeVik.HighlightCenter.State;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace TaldeVik.HighlightCenter {
    public class HighlightCenterCameraIcon : MonoBehaviour {

        public class Factory : Zenject.Factory<Angle, UnityEngine.Transform, HighlightCenterCameraIcon> { }

        [SerializeField] URLImage cameraIcon = default;
        [SerializeField] Button button = default;
        [SerializeField] RectTransform rectTransform = default;

        [Inject] HighlightCenterState highlightCenterState;

        private Angle activeAngle;

        [Inject]
        void Construct ( Angle angle, Transform root, ImageAssetRepository imageAssetRepository) {
            activeAngle = angle;
            // When the repository has no URL for this camera name, the prefab's own image is kept.
            if (!string.IsNullOrEmpty(imageAssetRepository.GetUrl(angle.camera_name)))
            {
                cameraIcon.SetImage(imageAssetRepository.GetUrl(angle.camera_name));
            }
            transform.SetParentMaintainLocals(root);
            var position = new Vector3(angle.camera_position_x, angle.camera_position_y,0);
            rectTransform.anchoredPosition = position;
            highlightCenterState.CurrentAngle
                .TakeUntilDestroy(this)
                .Where(currentAngle => currentAngle != null)
                .Subscribe(OnAngleChanged);
            button.onClick.AsObservable()
                .TakeUntilDestroy(this)
                .Subscribe(_ => {
                    highlightCenterState.SetCurrentAngle(angle);
                });
        }

        /// <summary>
        /// Null angles are filtered out before this call, so the button and the image's click
        /// target are switched off only on the marker whose angle is current and back on for all
        /// the others.
        /// </summary>
        void OnAngleChanged(Angle angle)
        {
            if(button != null)
                button.interactable = activeAngle != angle;
            if(cameraIcon != null)
              cameraIcon.RawImage.raycastTarget = activeAngle != angle;
        }
    }
}

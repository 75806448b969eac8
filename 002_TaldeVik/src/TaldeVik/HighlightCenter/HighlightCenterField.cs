/*
 * Draws the field image and rebuilds one camera marker per angle under fieldRoot each time a
 * non-null clip becomes current; the field is visible only for clips with more than one angle.
 */
using System;
using TaldeVik.HighlightCenter.State;
using TaldeVik.Core;
using SRF;
using UniRx;
using UnityEngine;
using Zenject;

namespace TaldeVik.HighlightCenter {
    public class HighlightCenterField : MonoBehaviour {
        const string Field = "field";

        [Inject] ImageAssetRepository imageAssetRepository;
        [Inject] HighlightCenterCameraIcon.Factory highlightCenterCameraIconFactory;
        [Inject] HighlightCenterState highlightCenterState;

        [SerializeField] URLTexture field = default;
        [SerializeField] Transform fieldRoot = default;

        public class Factory : Zenject.Factory<HighlightCenterField> { }

        [Inject]
        void Construct()
        {
            // Stays hidden until a clip shows whether there is more than one angle.
            gameObject.SetActive(false);
            field.SetImage(imageAssetRepository.GetUrl(Field));
        }

        private void Start()
        {
            highlightCenterState.CurrentClip
                .TakeUntilDestroy(this)
                .Where(clip => clip != null)
                .Subscribe(SetPlayingClip);
        }


        void SetPlayingClip(Clip clip)
        {
            // Markers from the previous clip are destroyed first. For a one-angle clip the field
            // is hidden, but its single marker is still created.
            fieldRoot.DestroyChildren();
            gameObject.SetActive(clip.angles.Count > 1);
            foreach (var angle in clip.angles)
            {
                SetupCameraForAngle(angle);
            }
        }


        void SetupCameraForAngle(Angle angle)
        {
            highlightCenterCameraIconFactory.Create(angle, fieldRoot);
        }
    }
}

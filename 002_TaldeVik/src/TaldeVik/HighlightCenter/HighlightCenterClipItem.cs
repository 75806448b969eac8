/*
 * A pooled list row for one clip: Receive stores the clip in a reactive property. Subscriptions
 * made in Start then fill in the thumbnail, projection label and title, and show the selected icon
 * while this clip is current. They also wire the play button to make the clip current at its main
 * angle.
 */
using System;
using TaldeVik.Customization;
using TaldeVik.UI;
using TaldeVik.HighlightCenter.State;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UniRx;
using TaldeVik.Core;
using Zenject;

namespace TaldeVik.HighlightCenter {
    public class HighlightCenterClipItem : MonoBehaviour, IHighlightCenterClipElement {

        public class Pool : ScrollElementPool<HighlightCenterClipItem> { }

        [SerializeField] URLImage thumbnail = default;
        [SerializeField] TextMeshProUGUI title = default;
        [SerializeField] TextMeshProUGUI type = default;
        [SerializeField] Button playButton = default;
        [SerializeField] GameObject selectedIcon = default;

        [Inject] HighlightCenterState highlightCenterState;

        /// <summary>
        /// Being a ReactiveProperty, a clip received before Start is still delivered when Start
        /// subscribes.
        /// </summary>
        ReactiveProperty<Clip> displayedClip = new ReactiveProperty<Clip>();

        public RectTransform RectTransform => (transform as RectTransform);

        void Start () {
            highlightCenterState.CurrentClip
                .CombineLatest(displayedClip, (currentClip, displayedClip) => currentClip != null && currentClip.Equals(displayedClip))
                .TakeUntilDestroy(this)
                .Subscribe(isActive => {
                    GameObjectUtils.SetActiveSafely(selectedIcon, isActive);
                });
            displayedClip
                .TakeUntilDestroy(this)
                .Subscribe(clip => {
                    if (clip == null) {
                        Clear();
                    } else {
                        var mainAngle = clip.MainAngle;
                        thumbnail.SetImage(mainAngle.thumbnail_url);
                        type.SetText(clip.GetProjectionString());
                        if (!String.IsNullOrEmpty(clip.title)) {
                            title.SetText(clip.title);
                        }
                        // Old listeners are removed first, so a reused row only plays the clip it
                        // now shows.
                        playButton.onClick.RemoveAllListeners();
                        playButton.onClick.AddListener(() => {
                            highlightCenterState.SetCurrentClip(clip);
                            highlightCenterState.SetCurrentAngle(mainAngle);
                        });
                    }
                });
        }

        public void Clear() {
            thumbnail.SetToDefaultImage();
            selectedIcon.SetActive(false);
            title.SetText(string.Empty);
            type.SetText(string.Empty);
            // Setting null while the value is already null emits nothing, so the subscriber's call
            // back into Clear does not loop.
            this.displayedClip.Value = null;
            playButton.onClick.RemoveAllListeners();
        }

        void OnDestroy()
        {
            playButton.onClick.RemoveAllListeners();
        }

        public void Receive (Clip clip) {
            this.displayedClip.Value = clip;
        }
    }
}

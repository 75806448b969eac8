/*
 * A pooled scroll-list row that shows one category. A click opens the clip list and selects the
 * category in the shared state, and the row's selection objects light up while it is the current
 * category.
 */
using System;
using System.Collections.Generic;
using TaldeVik.Customization;
using TaldeVik.UI;
using TaldeVik.HighlightCenter.State;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using TMPro;
using UniRx;
using TaldeVik.Core;

namespace TaldeVik.HighlightCenter {

    
    public class HighlightCenterCatagoryItem : MonoBehaviour, IHighlightCenterFilterListElement {

        public class Pool : ScrollElementPool<HighlightCenterCatagoryItem> { }

        [SerializeField] Button selectCategoryButton = default;
        [SerializeField] TextMeshProUGUI categoryName = default;
        [SerializeField] List<GameObject> selectedObjects = default;
        [Inject] HighlightCenterState highlightCenterState;
        [Inject] OpenClipListSignal openClipListSignal;
        readonly CompositeDisposable disposable = new CompositeDisposable();

        /// <summary>
        /// A current category must already be set, because both the highlight subscription and the
        /// initial check read its id. Subscriptions go into disposable so that Clear can drop them
        /// before the pooled row is reused for another category.
        /// </summary>
        public void Receive(Category category) {
            categoryName.SetText(category.name);
            selectCategoryButton.onClick.AsObservable()
                .Subscribe(_ =>
                {
                    openClipListSignal.Fire();
                    highlightCenterState.SetCategory(category);
                }).AddTo(disposable);

            highlightCenterState.CurrentCategory
                .Select(current => category.id == current.id)
                .Subscribe(isSelected =>
                {
                    selectedObjects.ForEach(obj => obj.SetActive(isSelected));
                })
                .AddTo(disposable);
            var selected = highlightCenterState.CurrentCategory.Value.id == category.id;
            selectedObjects.ForEach(obj => obj.SetActive(selected));
        }

        public RectTransform RectTransform => (transform as RectTransform);

        /// <summary>
        /// Clear, unlike Dispose, leaves the CompositeDisposable usable for the next Receive.
        /// </summary>
        public void Clear() {
            categoryName.SetText(String.Empty);
            disposable.Clear();
        }

        void OnDestroy()
        {
            disposable.Dispose();
        }
    }
}

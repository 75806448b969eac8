/*
 * Shows the previous and next buttons and a "current/total" label for the collection pages, driven
 * by the page provider's reactive index and count. The control hides itself when there is at most
 * one page. Selecting content disables both buttons, and a content load error restores them from
 * the current state. Every subscription ends when the game object is destroyed.
 */
using System;
using Demo;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace TaldeVik.Discovery
{
    public class PaginationControls : MonoBehaviour
    {
        [SerializeField] private Button nextButton = default;
        [SerializeField] private Button prevButton = default;
        [SerializeField] private TextMeshProUGUI textMesh = default;

        [Inject] private IPageProvider pageProvider;
        [Inject] private ContentSelectedSignal contentSelectedSignal;
        [Inject] private ContentLoadErrorSignal contentLoadErrorSignal;
        [Inject] private CDIViewState cdiViewState;


        private void Start()
        {
            pageProvider.NumberOfPages
                .TakeUntilDestroy(gameObject)
                .Subscribe(total =>
                {
                    // Hiding the object does not destroy it, so these subscriptions keep running
                    // and can show it again once the count rises above 1.
                    gameObject.SetActive(total > 1);
                    UpdateControls(pageProvider.CurrentPageIndex.Value, total);
                });

            pageProvider.CurrentPageIndex
                .TakeUntilDestroy(gameObject)
                .Subscribe(pageNumber => { UpdateControls(pageNumber, pageProvider.NumberOfPages.Value); });

            // Both buttons are locked while selected content loads. Only a load error or the view
            // becoming active unlocks them again.
            contentSelectedSignal.AsObservable
                .TakeUntilDestroy(gameObject)
                .Subscribe(_ => { nextButton.interactable = prevButton.interactable = false; });

            contentLoadErrorSignal.AsObservable
                .TakeUntilDestroy(gameObject)
                .Subscribe(_ => { UpdateControls(pageProvider.CurrentPageIndex.Value, pageProvider.NumberOfPages.Value); });

            // Only turns buttons on, within the page bounds, and never disables them. With 3 pages
            // on index 1, both become interactable.
            cdiViewState.IsActive.Where(isActive => isActive)
                .TakeUntilDestroy(gameObject)
                .Subscribe(_ =>
                {
                    if (pageProvider.NumberOfPages.Value > 1)
                    {
                        if (pageProvider.CurrentPageIndex.Value > 0) prevButton.interactable = true;

                        if (pageProvider.CurrentPageIndex.Value < pageProvider.NumberOfPages.Value - 1)
                            nextButton.interactable = true;
                    }
                });
        }

        /// <summary>
        /// For example, current 0 and total 3 enable next, disable previous and show "1/3"; on the
        /// last page (current 2) next is disabled.
        /// </summary>
        private void UpdateControls(int current, int total)
        {
            nextButton.interactable = current < total - 1;
            prevButton.interactable = current > 0;
            textMesh.text = $"{current + 1}/{total}";
        }
    }
}

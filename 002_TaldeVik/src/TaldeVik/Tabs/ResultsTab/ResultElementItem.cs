/*
 * Shows one results-tab row with a left tab and an optional right tab. Receive stores the holder,
 * writes both names and hides the right button when there is no right tab. A click sets
 * resultState.url to that tab's results_url, then switches the info controller's container and
 * passes it the tab. Clicks are ignored until a holder has been received, because of the null
 * filter.
 */
using UnityEngine;
using TMPro;
using TaldeVik.UI;
using UnityEngine.UI;
using UniRx;
using Zenject;
using TaldeVik.Customization;
using TaldeVik.Core;

namespace TaldeVik.Tabs.ResultsTab
{

    public class ResultElementItem : MonoBehaviour, IResultListItem
    {
        [SerializeField] TextMeshProUGUI nameText;

        [SerializeField] TextMeshProUGUI nameText2;

        [SerializeField] GameObject darkBackground;

        [SerializeField] Button leftClick;

        [SerializeField] Button rightClick;

        [Inject] ResultInfoController resultInfoController;

        [Inject] ResultState resultState;

        Results.ResultsTabHolder currentItem;

        public RectTransform RectTransform => transform as RectTransform;

        /// <summary>
        /// Only the left label is emptied; the right label, the button visibility and currentItem
        /// keep the values from the last Receive.
        /// </summary>
        public void Clear()
        {
            Debug.Log("Data Cleared for Element");
            nameText.SetText(string.Empty);
        }
        private void Start()
        {
            leftClick.onClick.AsObservable()
            .TakeUntilDestroy(this)
            .Where(_ => currentItem != null)
            .Subscribe(_ =>
            {
                SwitchContainer(currentItem.tabLeft);
            });

            rightClick.onClick.AsObservable()
            .TakeUntilDestroy(this)
            .Where(_ => currentItem != null)
            .Subscribe(_ =>
            {
                SwitchContainer(currentItem.tabRight);
            });
        }

        /// <summary>
        /// resultState.url is set before the controller is switched and given the tab, so the url
        /// is already current during those calls.
        /// </summary>
        private void SwitchContainer(Results.ResultsTab item)
        {
            resultState.url.Value = item.results_url;
            resultInfoController.SwitchContainer(false);
            resultInfoController.ApplyEventInfo(item);
        }

        /// <summary>
        /// A null item returns early and keeps the earlier text and currentItem. tabLeft must be
        /// non-null, because its name is read without a check.
        /// </summary>
        public void Receive(Results.ResultsTabHolder item)
        {
            if (item == null)
            {
                return;
            }

            nameText.text = item.tabLeft.name;
           
            nameText2.text = item.tabRight != null ? item.tabRight.name : string.Empty;
            // Hiding the right button when tabRight is null is what stops a click from passing a
            // null tab to SwitchContainer.
            rightClick.gameObject.SetActive(item.tabRight != null);

            currentItem = item;
        }

        public class Pool : ScrollElementPool<ResultElementItem> { }
    }

    public class IndexedEventInfo
    {
        public string name;
        public string country;
    }

    public class InfoEvent : MonoBehaviour
    {
    }
}

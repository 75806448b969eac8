/*
 * Shows one date button in the program tab. Receive stores the date data and writes a short
 * day-and-month label. A click publishes the item's units_url to the shared tab state. Every item
 * watches that URL and highlights itself only when the URL equals its own, so selecting one date
 * un-highlights the others. The Start subscription reads displayedItem, so an item must have been
 * received before the URL changes.
 */
using TaldeVik.UI;
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using TMPro;

namespace TaldeVik.Tabs.ProgramTab
{
    [RequireComponent(typeof(Button))]
    public class ProgramTabDateItem : MonoBehaviour, IElementItem
    {
        [SerializeField] private TextMeshProUGUI Date;
        [SerializeField] private GameObject highlight;

        /// <summary>
        /// Indexed by month number minus one.
        /// </summary>
        readonly string[] monthArray = {"Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec"};
        /// <summary>
        /// Black text goes with the highlight, and white text is used otherwise.
        /// </summary>
        readonly Color32 highlightColor = new Color32(0, 0, 0, 255);
        readonly Color32 normalColor = new Color32(255, 255, 255, 255);

        private Button button;
        private ProgramTabDateData displayedItem;
        [Inject] private ProgramTabState programTabState;

        private void SetUrl()
        {
            // If nothing has been received yet, this publishes null.
            programTabState.Url.Value = displayedItem?.units_url;
        }
        private void Highlight() 
        {
            highlight.SetActive(true);
        }

        void Start()
        {
            button = GetComponent<Button>();
            button.onClick.AddListener(SetUrl);

            programTabState.Url.TakeUntilDestroy(this).Subscribe(_ =>
            {
                if(programTabState.Url.Value == displayedItem.units_url)
                {
                    highlight.SetActive(true);
                    Date.color = highlightColor;
                }
                else
                {
                    highlight.SetActive(false);
                    Date.color = normalColor;
                }   
            });
        }
        public class Pool : ScrollElementPool<ProgramTabDateItem>
        { }

        public RectTransform RectTransform { get { return transform as RectTransform; } }

        /// <summary>
        /// Only the label is cleared; the stored item and the highlight state are left as they are.
        /// </summary>
        public void Clear()
        {
            Date.SetText(string.Empty);
        }

        public void Receive(ProgramTabDateData item)
        {
            displayedItem = item;

            string date = item.date;
            // Expects a yyyy-MM-dd style string: Substring(8) keeps the day part, and the two
            // month digits pick the name, so month "03" gives index 2, "Mar".
            string output = date.Substring(8) + " " + monthArray[Int32.Parse(date.Substring(5, 2)) - 1];

            Date.SetText(output);
        }
    }
}

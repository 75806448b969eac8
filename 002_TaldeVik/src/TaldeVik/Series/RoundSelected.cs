/*
 * Seven round buttons set CurrentRound on the shared draw state and move a highlight under the
 * clicked button. The first four buttons give rounds 1 to 4. The last three count back from
 * roundCount, read at click time: with roundCount 7 they give rounds 5, 6 and 7.
 */
using UnityEngine;
using Zenject;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Taldevik.Series
{
    public class RoundSelected : MonoBehaviour
    {
        [SerializeField] private RectTransform SelectedImage;

        [SerializeField] private List<Button> button = new List<Button>(MaxRounds);

        [Inject] RGDRawTabState rgDRawTabState;

        private const int MaxRounds = 7;
        private const int Round1Index = 1;
        private const int Round2Index = 2;
        private const int Round3Index = 3;
        private const int Round4Index = 4;

        private void Start()
        {
            // Listeners are attached only when exactly seven buttons are assigned; any other count
            // leaves every button inactive.
            if (button.Count == MaxRounds)
            {
                button[0].onClick.AddListener(() => OnClick(0, Round1Index));
                button[1].onClick.AddListener(() => OnClick(1, Round2Index));
                button[2].onClick.AddListener(() => OnClick(2, Round3Index));
                button[3].onClick.AddListener(() => OnClick(3, Round4Index));
                button[4].onClick.AddListener(() => OnClick(4, rgDRawTabState.roundCount - 2));
                button[5].onClick.AddListener(() => OnClick(5, rgDRawTabState.roundCount - 1));
                button[6].onClick.AddListener(() => OnClick(6, rgDRawTabState.roundCount));
            }
        }

        /// <summary>
        /// index must be a valid position in the button list. The highlight moves before the round
        /// is set.
        /// </summary>
        public void OnClick(int index, int roundNumber)
        {
            ChangePositionImage(button[index].transform);
            rgDRawTabState.SetCurrentRound(roundNumber);
        }

        private void ChangePositionImage(Transform parent)
        {
            SelectedImage.SetParent(parent);
            // Zero anchoredPosition places the image at its anchor point inside the newly clicked
            // button.
            SelectedImage.anchoredPosition = new Vector3(0, 0, 0);
        }
    }
}

/*
 * Loads the draw data for the selected format and turns the current round into pairs of match URLs
 * in the shared tab state. Each non-null format URL shows the loader, then fetches and parses the
 * draw; the fetch is dropped if the URL changes before it finishes, and errors are only logged. A
 * result stores the round count, selects the round data and sets which round buttons are visible
 * and clickable. Any later non-zero round change shows the loader and rebuilds the match URL list
 * from the last loaded draw.
 */
using System.Collections.Generic;
using TaldeVik.Utils;
using SolveTor.WelnoNexTennisDataAPI;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Zenject;

namespace Taldevik.Series
{
    public class RGDrawFilter : MonoBehaviour
    {
        [Inject] RGDRawTabState rgDrawTabState;

        /// <summary>
        /// Used only as the initial capacity of the button list.
        /// </summary>
        const int maxButtonCount = 7;

        [SerializeField]
        List<Button> Round = new List<Button>(maxButtonCount);

        [Inject] GameCategorySelected gameCategorySelected;

        RGDrawDataClass rgDrawDataClass;

        /// <summary>
        /// Buttons from this index onward are always shown; earlier buttons appear only for draws
        /// with more rounds.
        /// </summary>
        const int QuarterFinalRoundNumber = 4;

        private void Start()
        {
            rgDrawTabState.CurrentFormatUrl
                          .Where(url => url != null)
                          .TakeUntilDestroy(this)
                          .SelectMany(formatUrl => { gameCategorySelected.loader.SetActive(true);
                                                     gameCategorySelected.root.SetActive(false);
                                                     // The TakeUntil drops this fetch once a different
                                                     // format URL arrives. CatchIgnore logs the failure
                                                     // and ends only this inner fetch, so later URLs are
                                                     // still handled.
                                                     return FetchUtils<RGDrawDataClass>.Fetch(formatUrl).TakeUntil(rgDrawTabState.CurrentFormatUrl.Where(url => url != formatUrl))
                                                            .CatchIgnore((System.Exception ex) => { Debug.Log("Exception in parsing and downloading " + ex.Message); }); })
                          .Subscribe(data =>
                                     {
                                         rgDrawDataClass = data;
                                         rgDrawTabState.roundCount = data.round_count;

                                         // If the round is already 1, the data is built directly;
                                         // otherwise the round is set to the first round's number,
                                         // and the CurrentRound subscription builds the data.
                                         if (rgDrawTabState.CurrentRound.Value == 1)
                                         {
                                             SetData(rgDrawTabState.CurrentRound.Value);
                                         }
                                         else
                                         {
                                             rgDrawTabState.SetCurrentRound(rgDrawDataClass.rounds[0].number);
                                         }
                                         
                                         SetRounds(data.round_count);

                                         SetInteractable(data.rounds.Length);
                                     });

            rgDrawTabState.CurrentRound
                          .Where(round => round != 0)
                          .Do(_ =>
                              {
                                  gameCategorySelected.loader.SetActive(true);
                                  gameCategorySelected.root.SetActive(false); })
                          .TakeUntilDestroy(this)
                          .Subscribe(SetData);
        }

        /// <summary>
        /// round is 1-based, so round 1 reads rounds[0], and rounds past the array are ignored. The
        /// final round (number equals roundCount) yields one entry holding its first match URL, or
        /// none. Other rounds pair adjacent matches; for example, 5 matches give (0,1), (2,3) and
        /// (4, no second URL), which is 3 entries.
        /// </summary>
        private void SetData(int round)
        {
            if (round > rgDrawDataClass.rounds.Length)
            {
                return;
            }

            var currentRound = rgDrawDataClass.rounds[round - 1];

            if (rgDrawTabState.matchUrls.Count > 0)
            {
                rgDrawTabState.matchUrls.Clear();
            }

            if (currentRound.number == rgDrawTabState.roundCount)
            {
                var actualData = new RGDrawMatchUrl();
                if (currentRound.matches.Length > 0)
                {
                    actualData.url1 = currentRound.matches[0].url;
                }
                
                rgDrawTabState.matchUrls.Add(actualData);
            }
            else
            {
                for (int i = 0; i < currentRound.matches.Length; i += 2)
                {
                    var actualData = new RGDrawMatchUrl();
                    
                    actualData.url1 = currentRound.matches[i].url;
                    if (i + 1 < currentRound.matches.Length)
                    {
                        actualData.url2 = currentRound.matches[i + 1].url;
                    }
                    
                    rgDrawTabState.matchUrls.Add(actualData);
                }
            }

            rgDrawTabState.SetCurrentFormatName(rgDrawDataClass.name);
        }

        /// <summary>
        /// Shows round_count minus 3 leading buttons plus every button from index 4 onward. For
        /// example, with 7 buttons and round_count 5, indices 0, 1, 4, 5 and 6 are shown, which is
        /// 5 buttons in all.
        /// </summary>
        private void SetRounds(int round_count)
        {
            DeactivateRounds();
            for (int i = 0; i <= round_count - QuarterFinalRoundNumber; i++)
            {
                Round[i].gameObject.SetActive(true);
            }

            for (int i = QuarterFinalRoundNumber; i < Round.Count; i++)
            {
                Round[i].gameObject.SetActive(true);
            }

        }


        /// <summary>
        /// Makes only the first length visible buttons clickable, in list order. For example, with
        /// indices 0, 1, 4, 5 and 6 visible and 3 rounds of data, buttons 0, 1 and 4 become
        /// interactable.
        /// </summary>
        private void SetInteractable(int length)
        {
            foreach (var b in Round)
            {
                b.interactable = false;
            }

            for (int i = 0; i < Round.Count && length > 0; i++)
            {
                if (Round[i].gameObject.activeSelf)
                {
                    Round[i].interactable = true;
                    length--;
                }
            }
        }

        void DeactivateRounds()
        {
            for (int i = 0; i < Round.Count; i++)
            {
                Round[i].gameObject.SetActive(false);
            }
        }
    }
}

/*
 * Shows one match card. It fetches match JSON from the first URL of a draw entry and fills in the
 * team names, per-set scores, tie-breakers and winner. Each Receive disposes the previous request,
 * so only the latest response fills the card. Success and failure both clear the card, hide the
 * shared loader and show the content root.
 */
using System;
using TaldeVik.Customization;
using SolveTor.WelnoNexTennisDataAPI;
using UniRx;
using UnityEngine;
using Zenject;

namespace Taldevik.Series
{
    public class RGDrawFinal : MonoBehaviour
    {
        [SerializeField]
        SetPlayerNames teamName1;
        [SerializeField]
        SetPlayerNames teamName2;

        [SerializeField]
        SetScore score1;
        [SerializeField]
        SetScore score2;

        [SerializeField]
        SetTieBreakers tieBreaker1;
        [SerializeField]
        SetTieBreakers tieBreaker2;

        [SerializeField]
        SetWinnerNames winner;

        [Inject] GameCategorySelected gameCategorySelected;

        /// <summary>
        /// The only outstanding match download; it is replaced and disposed on every Receive.
        /// </summary>
        IDisposable matchRequest;

        public void Receive(RGDrawMatchUrl finalUrl)
        {
            // The loader is hidden as soon as a request starts, before any response arrives.
            gameCategorySelected.loader.SetActive(false);
            
            matchRequest?.Dispose();
            matchRequest = ObservableWWW.Get(finalUrl.url1)
                                          .TakeUntilDestroy(this)
                                          .Select(JsonUtility.FromJson<RGMatchDataClass>)
                                          .CatchIgnore((System.Exception ex) =>
                                          {
                                              Debug.Log("Error exception" + ex.Message);
                                              Clear();
                                              gameCategorySelected.loader.SetActive(false);
                                              gameCategorySelected.root.SetActive(true);
                                          })
                                          .Subscribe(SetItemData);
        }

        public void SetItemData(RGMatchDataClass data)
        {
            Clear();
            gameCategorySelected.loader.SetActive(false);
            gameCategorySelected.root.SetActive(true);
            // Fewer than two teams leaves the card cleared. Fewer than two score entries shows the
            // names only, with no scores or winner.
            if (data.teams.Length < 2)
            {
                return;
            }

            teamName1.Receive(data.teams[0], data.winner_id);
            teamName2.Receive(data.teams[1], data.winner_id);

            if (data.scores.Length < 2)
            {
                return;
            }

            score1.SetData(data.scores[0]);
            score2.SetData(data.scores[1]);

            tieBreaker1.SetData(data.scores[0]);
            tieBreaker2.SetData(data.scores[1]);

            // The winner is set only when winner_id matches one of the two team ids; otherwise it
            // stays in its reset state.
            if (data.winner_id == data.teams[0].id)
            {
                winner.Receive(data.teams[0]);
            }
            else if (data.winner_id == data.teams[1].id)
            {
                winner.Receive(data.teams[1]);
            }
        }

        public RectTransform RectTransform => transform as RectTransform;

        /// <summary>
        /// Resets every child display, so a new or failed response never shows values from an
        /// earlier match.
        /// </summary>
        public void Clear()
        {
            teamName1.Reset();
            teamName2.Reset();
            score1.Reset();
            score2.Reset();
            tieBreaker1.Reset();
            tieBreaker2.Reset();
            winner.Reset();
        }
    }
}

/*
 * Shows one draw row holding two matches and a winner slot for each match. Receive disposes the
 * previous request for each slot, then starts two web requests, one per url. Each response body is
 * parsed from JSON into RGMatchDataClass and passed to SetMatch1Data or SetMatch2Data.
 * TakeUntilDestroy ends both requests with the object, and failures are logged and swallowed. Only
 * the match-2 path, including its error handler, hides gameCategorySelected.loader and shows its
 * root, whether the data is complete, short or missing.
 */
using System;
using UniRx;
using UnityEngine;
using Zenject;
using SolveTor.WelnoNexTennisDataAPI;

namespace Taldevik.Series
{
    public class RGDrawTemplate : MonoBehaviour
    {
        [SerializeField] private SetWinnerNames winner1;
        [SerializeField] private SetWinnerNames winner2;
        [SerializeField] private SetPlayerNames match1Team1;
        [SerializeField] private SetPlayerNames match1Team2;
        [SerializeField] private SetPlayerNames match2Team1;
        [SerializeField] private SetPlayerNames match2Team2;
        [SerializeField] private SetScore match1Score1;
        [SerializeField] private SetScore match1Score2;
        [SerializeField] private SetScore match2Score1;
        [SerializeField] private SetScore match2Score2;
        [SerializeField] private SetTieBreakers match1TieBreaker1;
        [SerializeField] private SetTieBreakers match1TieBreaker2;
        [SerializeField] private SetTieBreakers match2TieBreaker1;
        [SerializeField] private SetTieBreakers match2TieBreaker2;
        [Inject] GameCategorySelected gameCategorySelected;

        IDisposable disposeUrl1;
        IDisposable disposeUrl2;

        /// <summary>
        /// Needs at least two teams. The clear comes after this check, so fewer than two teams
        /// leaves match 1 showing its earlier content.
        /// </summary>
        public void SetMatch1Data(RGMatchDataClass data)
        {
            if (data.teams.Length < 2)
            {
                return;
            }

            // Clearing first stops fields absent from the new data, such as a fifth set, from
            // keeping text from an earlier match.
            ClearMatch1Data();

            match1Team1.Receive(data.teams[0], data.winner_id);
            match1Team2.Receive(data.teams[1], data.winner_id);

            // With two teams but fewer than two score entries, the names are shown while the
            // scores and winner stay empty.
            if (data.scores.Length < 2)
            {
                return;
            }

            match1Score1.SetData(data.scores[0]);
            match1Score2.SetData(data.scores[1]);
            // The score and tiebreak widgets read the same per-team entry: scores[0] belongs to
            // teams[0] and scores[1] to teams[1].
            match1TieBreaker1.SetData(data.scores[0]);
            match1TieBreaker2.SetData(data.scores[1]);

            // winner1 is filled only when winner_id equals one of the two team ids. With no match,
            // as for a match without a result, the slot stays empty.
            if(data.winner_id == data.teams[0].id)
            {
                winner1.Receive(data.teams[0]);
            }
            else if (data.winner_id == data.teams[1].id)
            {
                winner1.Receive(data.teams[1]);
            }
        }

        /// <summary>
        /// Same steps as SetMatch1Data for the second match, except that each exit path also ends
        /// the loading state.
        /// </summary>
        public void SetMatch2Data(RGMatchDataClass data)
        {
            if (data.teams.Length < 2)
            {
                // The loader is hidden even on this early return, so the screen leaves the loading
                // state without match 2 data.
                gameCategorySelected.loader.SetActive(false);
                gameCategorySelected.root.SetActive(true);
                return;
            }
            ClearMatch2Data();

            match2Team1.Receive(data.teams[0], data.winner_id);
            match2Team2.Receive(data.teams[1], data.winner_id);

            if (data.scores.Length < 2)
            {
                gameCategorySelected.loader.SetActive(false);
                gameCategorySelected.root.SetActive(true);
                return;
            }

            match2Score1.SetData(data.scores[0]);
            match2Score2.SetData(data.scores[1]);
            match2TieBreaker1.SetData(data.scores[0]);
            match2TieBreaker2.SetData(data.scores[1]);

            if (data.winner_id == data.teams[0].id)
            {
                winner2.Receive(data.teams[0]);
            }
            else if (data.winner_id == data.teams[1].id)
            {
                winner2.Receive(data.teams[1]);
            }

            gameCategorySelected.loader.SetActive(false);
            gameCategorySelected.root.SetActive(true);
        }

        public RectTransform RectTransform
        {
            // The `as` cast yields null when the transform is not a RectTransform.
            get { return transform as RectTransform; }
        }

        public void Clear()
        {
            ClearMatch1Data();
            ClearMatch2Data();
        }

        private void ClearMatch1Data()
        {
            match1Team1.Reset();
            match1Team2.Reset();
            match1Score1.Reset();
            match1Score2.Reset();
            match1TieBreaker1.Reset();
            match1TieBreaker2.Reset();
            winner1.Reset();
        }

        private void ClearMatch2Data()
        {
            match2Team1.Reset();
            match2Team2.Reset();
            match2Score1.Reset();
            match2Score2.Reset();
            match2TieBreaker1.Reset();
            match2TieBreaker2.Reset();
            winner2.Reset();
        }

        /// <summary>
        /// Disposing the earlier subscription first means a reused row never applies a late reply
        /// meant for its previous urls.
        /// </summary>
        public void Receive(RGDrawMatchUrl matchUrl)
        {
            if(disposeUrl1 != null)
            {
                disposeUrl1.Dispose();
            }

            // A network failure or a JSON parse failure reaches CatchIgnore, which logs it and
            // ends the stream without calling SetMatch1Data.
            disposeUrl1 = UniRx.Observable.Select(UniRx.ObservableWWW.Get(matchUrl.url1), UnityEngine.JsonUtility.FromJson<RGMatchDataClass>).
            TakeUntilDestroy(this).
            CatchIgnore((Exception ex) => { UnityEngine.Debug.Log("Error exception" + ex.Message); }).
            Subscribe(SetMatch1Data);

            if(disposeUrl2 !=null)
            {
                disposeUrl2.Dispose();
            }

            disposeUrl2 = UniRx.Observable.Select(UniRx.ObservableWWW.Get(matchUrl.url2), UnityEngine.JsonUtility.FromJson<RGMatchDataClass>).
                TakeUntilDestroy(this).
                CatchIgnore((Exception ex) =>
                {
                    UnityEngine.Debug.Log("Error exception" + ex.Message);
                    gameCategorySelected.loader.SetActive(false);
                    gameCategorySelected.root.SetActive(true);
                }).
                Subscribe(SetMatch2Data);
        }
    }
}

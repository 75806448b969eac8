/*
 * Loads tournament data for each selected game and passes its draws to gameCategorySelected. Each
 * non-null CurrentGame is cast to tennis data and its tournamentUrl is fetched. TakeUntil drops
 * that fetch once CurrentGame changes to a different value, so a slow reply for an older game is
 * never delivered. A failed fetch is logged and ignored without ending the outer subscription.
 */
using UniRx;
using System;
using Zenject;
using UnityEngine;
using SolveTor.WelnoNexTennisDataAPI;

namespace Taldevik.Series
{
    public class SeriesTennisTab : TabBase
    {
        private GameCategorySelected gameCategorySelected;
        [Inject] TaldeVik.ApplicationState applicationState;

        [Inject]
        public void Construct(GameCategorySelected _gameCategorySelected)
        {
            gameCategorySelected = _gameCategorySelected;
        }

        void Start ()
        {
            applicationState.CurrentGame
            .Where(game => game != null)
            .TakeUntilDestroy(this)
            .SelectMany( data =>
            {
                // data.game must be TennisGameData, or the direct cast throws.
                var tennisGameData = (SolveTor.TennisGameData)data.game;
                Debug.Log(tennisGameData.tournamentUrl);
                return TaldeVik.Utils.FetchUtils<RGTournamentData>.Fetch(tennisGameData.tournamentUrl)
                .TakeUntil(applicationState.CurrentGame.Where(currentGame => currentGame != data))
                .CatchIgnore((Exception ex) => { Debug.Log("Exception in parsing and downloading " + ex.Message);  });
            })
            .Subscribe(data => 
            {
                gameCategorySelected.ReceiveCategory(data.draws);
            });           
        }
	}
}

/*
 * Sets up the soccer live stats tab once a current game is available. It registers the game's
 * image assets, starts stats polling through the Redux store, and fills in team logos,
 * abbreviations, score components and every stat row with the home and away ids. Dispatches pass
 * the injected StatsState so the store's reducers and epic act on it. Destroying the tab
 * dispatches StopPolling, which ends the polling timer.
 */
using TaldeVik.Environment;
using TaldeVik.States;
using TaldeVik.States.StatsActions;
using TaldeVik.Stats;
using SolveTor;
using System.Collections.Generic;
using TaldeVik.Data;
using TaldeVik.Data.Repositories;
using TMPro;
using UnityEngine;
using Zenject;
using TaldeVik.Core;
using UniRx;
using System.Linq;
using System;

namespace TaldeVik.Tabs.Stats
{
    public class SoccerLiveStatsTabV2 : TabBase
    {
        [SerializeField] private LiveStatsComponent  homeTeamScore;
        [SerializeField] private LiveStatsComponent  awayTeamScore;
        [SerializeField] private URLImage            team1image;
        [SerializeField] private URLImage            team2image;
        [SerializeField] private TextMeshProUGUI     team1name;
        [SerializeField] private TextMeshProUGUI     team2name;
        [SerializeField] private List<SoccerLiveStatsItem> statItemList;

        [Inject] private ImageAssetRepository          imageAssetRepository;
        [Inject] private IContentRepository            contentRepository;
        [InjectOptional] private EnvironmentProvider   environmentProvider;
        [Inject] private ApplicationState              applicationState;
        [Inject] private Redux.Store                   store;
        [Inject] private StatsState                    statsState;

        /// <summary>
        /// Asset ids looked up in imageAssetRepository for the team flag images.
        /// </summary>
        private const string homeTeamLogoId = "country-flag-home";
        private const string awayTeamLogoId = "country-flag-away";

        private string homeTeamId;
        private string awayTeamId;

        /// <summary>
        /// Only the first non-null game triggers setup; later changes of game do not rebuild the
        /// tab.
        /// </summary>
        void Start()
        {
            applicationState.CurrentGame
                .Where(game => game != null)
                .First()
                .TakeUntilDestroy(this)
                .Subscribe(HandleDatabaseLoaded);        
        }

        void OnDestroy()
        {
            // Ends the polling timer so stats requests do not go on after the tab is gone.
            store.Dispatch(new StopPolling(), statsState);
        }

        private void HandleDatabaseLoaded(Game game)
        {
            // The game payload must be SoccerGameData; any other type makes this cast throw.
            var soccerGameData = (SoccerGameData)game.game;

            // Unlike the one-time setup, this subscription follows every non-null game and adds
            // its image assets to the repository as content arrives.
            applicationState.CurrentGame
                .Where(currentGame => currentGame != null)
                .TakeUntilDestroy(this)
                .SelectMany(gameData => contentRepository.Find(new ContentIdSpec(gameData.game.id)))
                .Where(data => data != null)
                .Subscribe(data => imageAssetRepository.Add(data.image_assets));
            
            // Without a stats URL the method returns early, so logos, names, score components and
            // stat rows are never set up.
            if (!string.IsNullOrEmpty(game.game.statsUrl))
            {
                store.Dispatch(new StartPolling(game.game.statsUrl, game.game.statsRefreshRateSec), statsState);
            }
            else
            {
                Debug.LogError("StatsUrl is null - the stats won't update. Please fix the backend.");
                return;
            }

            var groupIdTeam1 = soccerGameData.homeTeamID;
            var groupIdTeam2 = soccerGameData.awayTeamID;

            team1image.SetImage(imageAssetRepository.GetUrl(homeTeamLogoId));
            team2image.SetImage(imageAssetRepository.GetUrl(awayTeamLogoId));
            // First throws if no team in the list has the home or away team id.
            team1name.text = soccerGameData.teams.elements.First(team => team.teamID == soccerGameData.homeTeamID).abbreviation;
            team2name.text = soccerGameData.teams.elements.First(team => team.teamID == soccerGameData.awayTeamID).abbreviation;

            homeTeamScore.SetGroupId(groupIdTeam1);
            awayTeamScore.SetGroupId(groupIdTeam2);

            // Each row subscribes to StatsState with these ids and routes stats by comparing
            // group_id against them.
            statItemList.ForEach(item => item.SetTeamIds(groupIdTeam1, groupIdTeam2));
        }
    }
}

/*
 * Shows a soccer game's league, venue, referee, team names and flags, and ties the two live score
 * components to the home and away team IDs. Start passes each non-null game data found for the
 * current content to SetTab. SetTab also registers the current game's image assets and reads the
 * stats-version link to start polling through the store. OnDestroy stops that polling.
 */
using System;
using System.Linq;
using TaldeVik.Data.Repositories;
using TaldeVik.Environment;
using TaldeVik.States;
using SolveTor;
using Redux;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using TaldeVik.Core;
using TaldeVik.Stats;
using TaldeVik.States.StatsActions;

namespace TaldeVik.Tabs.Info
{
	public class SoccerInfoTab : TabBase
	{
		/// <summary>
		/// Three images that SetTab sets to the same team flag URL.
		/// </summary>
		[Serializable]
		public class TeamDisplay
		{
			public URLImage upImage;
			public URLImage downImage;
			public URLImage selectedImage;
		}
		
		[SerializeField] private TeamDisplay team1Display;
		[SerializeField] private TeamDisplay team2Display;
		[SerializeField] private Text leagueNameText;
		[SerializeField] private Text venueNameText;
		[SerializeField] private Text homeTeamNameText;
		[SerializeField] private Text awayTeamNameText;
		[SerializeField] private Text refereeNameText;

		[SerializeField] private Text homeTimeouts;
		[SerializeField] private Text awayTimeouts;
		
		[SerializeField] private Text homeFouls;
		[SerializeField] private Text awayFouls;

		[SerializeField] private LiveStatsComponent homeTeamScore;
		[SerializeField] private LiveStatsComponent awayTeamScore;

		[Inject] private ImageAssetRepository imageAssetRepository;
		[Inject] private IContentRepository contentRepository;
		[Inject] private EnvironmentProvider environmentProvider;
		[Inject] private IGameDataRepository gameDataRepository;
		[Inject] private ApplicationState applicationState;
		[Inject] private Store store;
		[Inject] private StatsState statsState;

		/// <summary>
		/// Disposed and replaced on every SetTab, so asset subscriptions from earlier games do not
		/// stack.
		/// </summary>
		private IDisposable currentGameSubscription;

		private const string homeTeamFlagId = "country-flag-home";
		private const string awayTeamFlagId = "country-flag-away";
		
		private const string DATA_ADDRESSES = 
			"game|leagueName," +
			"game|venueName," +
			"game|refereeName," +
			"game|teams";

		private void Start()
		{
			environmentProvider.CurrentContent
				.Where(content => content != null)
				.TakeUntilDestroy(this)
				.SelectMany(content => gameDataRepository.Find(new GameDataIdSpec(content.id)))
				.Where(gameData => gameData != null)
				.Subscribe(SetTab);

		}

		/// <summary>
		/// Targets the same statsState that StartPolling uses, so polling ends with the tab.
		/// </summary>
		private void OnDestroy()
		{
			store.Dispatch(new StopPolling(), statsState);
		}

		private void SetTab(BaseGameData gameData)
		{
			SolveTor.SoccerTeam firstTeam = default;
			SolveTor.SoccerTeam secondTeam = default;
			string leagueName = string.Empty;
			string venueName = string.Empty;
			string refereeName = string.Empty;

			SoccerGameData gameDatabase = (SoccerGameData)gameData;

			currentGameSubscription?.Dispose();
			// The lookup is keyed on the application's current game and skips null games and
			// contents without image assets.
			currentGameSubscription = applicationState.CurrentGame.Where(game => game != null)
				.TakeUntilDestroy(this)
				.SelectMany(game => contentRepository.Find(new ContentIdSpec(game.game.id)))
				.Where(game => game != null && game.image_assets != null)
				.Subscribe(game => { imageAssetRepository.Add(game.image_assets); });
			
			// First throws InvalidOperationException when no team has the ID, so the game data
			// must list both home and away teams.
			firstTeam = gameDatabase.teams.elements.First(x => x.teamID == gameDatabase.homeTeamID);
			secondTeam = gameDatabase.teams.elements.First(x => x.teamID == gameDatabase.awayTeamID);
			leagueName = gameDatabase.leagueName;
			venueName = gameDatabase.venueName;
			refereeName = gameDatabase.refereeName;

			team1Display.upImage.SetImage(imageAssetRepository.GetUrl(homeTeamFlagId));
			team1Display.downImage.SetImage(imageAssetRepository.GetUrl(homeTeamFlagId));
			team1Display.selectedImage.SetImage(imageAssetRepository.GetUrl(homeTeamFlagId));

			if (homeTeamNameText != null)
			{
				homeTeamNameText.text = firstTeam.name.ToUpper();
			}
			
			team2Display.upImage.SetImage(imageAssetRepository.GetUrl(awayTeamFlagId));
			team2Display.downImage.SetImage(imageAssetRepository.GetUrl(awayTeamFlagId));
			team2Display.selectedImage.SetImage(imageAssetRepository.GetUrl(awayTeamFlagId));

			if (awayTeamNameText != null)
			{
				awayTeamNameText.text = secondTeam.name.ToUpper();
			}

			if (leagueNameText != null)
			{
				leagueNameText.text = leagueName;
			}

			if (venueNameText != null)
			{
				venueNameText.text = venueName;
			}

			if (refereeNameText != null)
			{
				refereeNameText.text = refereeName;
			}

			// Ties each score component to its own team through the team ID.
			homeTeamScore.SetGroupId(firstTeam.teamID);
			
			awayTeamScore.SetGroupId(secondTeam.teamID);

			// The first .First() takes a single content result, so one SetTab starts polling at
			// most once. The URL is the href of the first link whose rel is "stats-version", and
			// the rate comes from the game data.
			contentRepository.Find(new ContentIdSpec(gameDatabase.id))
				.First()
				.TakeUntilDestroy(this)
				.Subscribe(gameModel =>
				{
					string pollingUrl = gameModel.urls.FirstOrDefault(urlAsset => urlAsset.rel == "stats-version")?.href;

					// A missing link or empty href leaves stats unpolled, and the only result is a
					// logged error.
					if (!string.IsNullOrEmpty(pollingUrl))
					{
						store.Dispatch(new StartPolling(pollingUrl, gameDatabase.statsRefreshRateSec), statsState);
					}
					else
					{
						Debug.LogError("StatsUrl is null - the stats won't update. Please fix the backend.");
					}
				});
		}
	}
}

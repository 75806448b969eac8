using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using SolveTor;
using UnityEngine;
using Xunit;

namespace TaldeVik.Tests.OldVersion
{
    /// <summary>The live game database of the older version, loaded as a game card loads it.</summary>
    public class GameDatabaseTests : MainMenuTest
    {
        /// <summary>Loads a game of the menu as the card does and waits for its data manager.</summary>
        static void LoadGame(string id = "soccer-classic")
        {
            Assert.True(Until(() => MainMenuDataManager.instance.mainMenuDatabase.mainMenuGames.Count == 2));
            var game = MainMenuDataManager.instance.mainMenuDatabase.mainMenuGames[id];
            bool loaded = false;
            DataEventsManager.instance.LoadGameData(game, ok => loaded = ok);
            Assert.True(Until(() => loaded && GameDataManager.instance != null));
        }

        [Fact]
        public void TheLiveDatabaseAppliesTheBackendsEventsAndNotifiesItsSubscribers()
        {
            LoadGame();
            GameLiveDatabase goals = null;
            GameDataManager.instance.SubscribeLive("goals", database => goals = database);

            // The player starts the events once the video plays.
            DataEventsManager.instance.StartProcessingEvents();

            Assert.True(Until(() => goals != null && ((GameLiveDatabaseSoccer)GameDataManager.instance.GetLiveDatabase()).score.home == 1));
            var live = (GameLiveDatabaseSoccer)goals;
            Assert.Equal("h9", live.goals["g1"].playerID);
            Assert.Equal(TeamReference.home, live.goals["g1"].team);
            Assert.Equal(2, live.passes.Count);
            Assert.Equal(SoccerPass.PassType.corner, live.passes["p2"].passType);
            Assert.Equal(0, ((GameLiveDatabaseSoccer)GameDataManager.instance.GetLiveDatabase()).score.away);
        }

        [Fact]
        public void EventsApplyInOrderToTheirAddressesOnACopyOfTheLiveDatabase()
        {
            Post("api/v2/events", @"[
                {""timestamp"": ""2020-01-01T20:01:00Z"", ""type"": ""pass"", ""data"": {""id"": ""p1"", ""outcome"": ""succeeded"", ""location"": ""1,2""}},
                {""timestamp"": ""2020-01-01T20:02:00Z"", ""type"": ""foul"", ""data"": {""id"": ""f1"", ""foulType"": ""yellowCard"", ""team"": ""away""}},
                {""timestamp"": ""2020-01-01T20:03:00Z"", ""type"": ""pass"", ""data"": {""id"": ""p1"", ""outcome"": ""failed"", ""location"": ""3.5,-2""}}]");
            LoadGame();
            var before = (GameLiveDatabaseSoccer)GameDataManager.instance.GetLiveDatabase();
            var passes = new List<GameLiveDatabase>();
            int goalCalls = 0, gameCalls = 0;
            GameDataManager.instance.SubscribeLive("passes", database => passes.Add(database));
            GameDataManager.instance.SubscribeLive("goals", database => goalCalls++);
            GameDataManager.instance.SubscribeLive("SoccerGame", database => gameCalls++);

            DataEventsManager.instance.StartProcessingEvents();
            Assert.True(Until(() => passes.Count > 0 && gameCalls > 0));
            EngineLoop.Run(1f);

            var live = (GameLiveDatabaseSoccer)GameDataManager.instance.GetLiveDatabase();
            // The later event for the same pass wins.
            Assert.Equal(1, live.passes.Count);
            Assert.Equal(SoccerPass.PassOutcome.failed, live.passes["p1"].outcome);
            Assert.Equal(3.5f, live.passes["p1"].location.x);
            Assert.Equal(SoccerFoul.FoulType.yellowCard, live.fouls["f1"].foulType);
            Assert.Equal("SoccerGame|fouls|f1", live.fouls["f1"].address);
            // A listener fires for the addresses that hold its key, and no other.
            Assert.Equal(0, goalCalls);
            Assert.Same(live, passes[passes.Count - 1]);
            // The events were applied to a copy: the database held before is unchanged.
            Assert.NotSame(before, live);
            Assert.Equal(0, before.passes.Count);
            Assert.Equal(0, before.fouls.Count);
        }

        [Fact]
        public void EventValuesWithDotDecimalsApplyTheSameOnADeviceWithCommaDecimals()
        {
            // On a de-DE device the pass location "3.5,-2" still lands as x = 3.5 (the worker thread takes the default culture).
            var culture = Thread.CurrentThread.CurrentCulture;
            var defaultCulture = CultureInfo.DefaultThreadCurrentCulture;
            try
            {
                Thread.CurrentThread.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("de-DE");
                EventsApplyInOrderToTheirAddressesOnACopyOfTheLiveDatabase();
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
                CultureInfo.DefaultThreadCurrentCulture = defaultCulture;
            }
        }

        [Fact]
        public void AStaticSubscriptionFiresForLoadedAddressesAndFollowsTheirUpdates()
        {
            LoadGame();
            int gameAndPovs = 0, gameAndScores = 0;
            GameDataManager.instance.Subscribe("game,povs", db => gameAndPovs++);
            GameDataManager.instance.Subscribe("game,scores", db => gameAndScores++);
            // The whole game database is loaded, so every address within it counts as loaded.
            Assert.Equal(1, gameAndPovs);
            Assert.Equal(1, gameAndScores);

            // A pushed update of the POVs replaces them and notifies the subscriber again.
            DataEventsManager.instance.UpdateElement(@"{""type"": ""SolveTor.GamePOV+Dictionary"", ""address"": ""SoccerGame|povs"",
                ""elements"": [{""ID"": ""tunnel""}]}");
            Assert.True(Until(() => gameAndPovs == 2));
            var database = (SoccerGameDatabase)GameDataManager.instance.database;
            Assert.Equal(1, database.povs.Count);
            Assert.True(database.povs.ContainsKey("tunnel"));
            // A subscription that does not list the updated address is not called again.
            Assert.Equal(1, gameAndScores);
        }

        [Fact]
        public void TennisScoresApplyPerSideUnderTheTennisDatabase()
        {
            LoadGame("tennis-final");
            GameLiveDatabase scores = null;
            int aggregates = 0;
            GameDataManager.instance.SubscribeLive("tennisScore", database => scores = database);
            GameDataManager.instance.SubscribeLive("aggregates", database => aggregates++);

            DataEventsManager.instance.StartProcessingEvents();

            Assert.True(Until(() => scores != null && aggregates > 0));
            var live = (GameLiveDatabaseTennis)GameDataManager.instance.GetLiveDatabase();
            Assert.True(live.tennisScore["left"].serve);
            Assert.Equal("6", live.tennisScore["left"].set1);
            Assert.Equal("30", live.tennisScore["right"].game);
            Assert.Equal(string.Empty, live.tennisScore["right"].set2);
            Assert.Equal(7, live.aggregates["left"].aces);
            Assert.Equal("TennisGame|aggregates|left", live.aggregates["left"].address);
        }
    }
}

using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace TaldeVik.Tests.OldVersion
{
    /// <summary>The older game scene "Suite" entered from the lobby: the suites SuiteManager builds with SuiteLoader, single player.</summary>
    public class SuiteTests : OldVersionTest
    {
        POVStadiumView[] suites;
        readonly Action<POVStadiumView[]> onSuitesLoaded;

        public SuiteTests() : this(false)
        {
        }

        protected SuiteTests(bool multiplayer) : base("MainMenu", multiplayer)
        {
            onSuitesLoaded = views => suites = views;
            SuiteManager.suiteLoaded += onSuitesLoaded;
        }

        public override void Dispose()
        {
            SuiteManager.suiteLoaded -= onSuitesLoaded;
            base.Dispose();
        }

        protected static string[] Names(Transform parent)
        {
            return Enumerable.Range(0, parent.childCount).Select(i => parent.GetChild(i).name).ToArray();
        }

        /// <summary>Enters the game "soccer-classic" from its card and waits for its suites.</summary>
        protected POVStadiumView[] EnterGame()
        {
            LobbyReady();
            ClickCard("Home FC");
            Assert.True(Until(() => suites != null));
            Assert.Equal("Suite", ActiveScene);
            return suites;
        }

        protected static void Exit(POVStadiumView suite)
        {
            suite.povPins[0].pin.GetComponentInChildren<NavigationButtonUI>().vrButton.InvokeOnClick();
        }

        [Fact]
        public void EachPOVGetsASuiteWithItsBundlesAndTheTableMenuAndItsExitLeadsBackToTheLobby()
        {
            var views = EnterGame();

            Assert.Equal(new[] { "midfield", "goal-line" }, views.Select(v => v.id));
            Assert.All(views, v => Assert.Equal("Suites", v.transform.parent.name));
            // The POVs' bundles are downloaded one after another and their assets hung on the suite pins.
            Assert.True(Until(() => views[0].suitePin.childCount == 2 && views[1].suitePin.childCount == 1));
            Assert.Equal(new[] { "soccer-suite(Clone)", "soccer-suite-window(Clone)" }, Names(views[0].suitePin));
            Assert.Equal(new[] { "soccer-suite(Clone)" }, Names(views[1].suitePin));
            // One table menu for all the suites (it follows the POV), on the first suite's pin.
            Assert.Equal(new[] { "TableMenu(Clone)" }, Names(views[0].uiPins[0].pin));
            Assert.Empty(Names(views[1].uiPins[0].pin));
            // Its info tab shows the game, and a goal with the score change posted to the events document while the video plays.
            var info = views[0].uiPins[0].pin.GetComponentInChildren<InfoTab>();
            Assert.Equal("Stadium", Field<UnityEngine.UI.Text>(info, "venueNameText").text);
            Post("api/v2/events", @"[{""timestamp"": ""2020-01-01T20:30:00Z"", ""type"": ""goal"", ""data"": {""id"": ""g2"", ""team"": ""away"", ""playerID"": ""a7""}},
                {""timestamp"": ""2020-01-01T20:31:00Z"", ""type"": ""pass"", ""data"": {""id"": ""p3"", ""team"": ""home"", ""score_home_goals"": ""1"", ""score_away_goals"": ""1""}}]");
            Assert.True(Until(() => Field<UnityEngine.UI.Text>(info, "awayScore").text == "1"));
            Assert.Equal("1", Field<UnityEngine.UI.Text>(info, "homeScore").text);
            Assert.Equal("Exit", views[1].povPins[0].pin.GetComponentInChildren<UnityEngine.UI.Text>().text);

            Exit(views[1]);
            Assert.True(Until(() => ActiveScene == "MainMenu"));
            Assert.False(NetworkUtils.inRoom);
        }
    }

    /// <summary>
    /// The same in a multiplayer build: the game's room on the Photon stand-in, the menus of the suite made
    /// by the master client for the room, and a second user who joins it.
    /// </summary>
    public class NetworkedSuiteTests : SuiteTests
    {
        public NetworkedSuiteTests() : base(true)
        {
        }

        [Fact]
        public void TheFirstUserOpensTheGamesRoomAndTheNextOneJoinsItAndGetsItsMenus()
        {
            var views = EnterGame();
            Assert.False(NetworkUtils.offlineMode);
            Assert.Equal("soccer-classic", PhotonNetwork.room.Name);
            Assert.True(PhotonNetwork.isMasterClient);
            Assert.True(Until(() => views[0].uiPins[0].pin.childCount == 1));
            var menu = views[0].uiPins[0].pin.GetChild(0).GetComponent<PhotonView>();
            Assert.Equal("Suite_Menus/TableMenumidfield", menu.instantiationData[0]);

            var other = new PhotonClient("user-2");
            other.ConnectUsingSettings("soccer-classic");
            Assert.True(Until(() => other.Connected));
            other.JoinRoom("soccer-classic");
            Assert.True(Until(() => other.Room != null));
            Assert.False(other.IsMasterClient);
            Assert.Equal(2, PhotonNetwork.playerList.Length);
            var copy = other.Objects.Single(o => o.PrefabName == "Suite_Menus/TableMenu");
            Assert.Equal(menu.viewID, copy.ViewId);
            Assert.Equal("Suite_Menus/TableMenumidfield", copy.Data[0]);

            // Leaving the suite leaves the room: the other user hears of it.
            Exit(views[1]);
            Assert.True(Until(() => ActiveScene == "MainMenu" && other.Callbacks.Any(c => c.Key == "OnPhotonPlayerDisconnected")));
            Assert.False(PhotonNetwork.inRoom);
        }
    }
}

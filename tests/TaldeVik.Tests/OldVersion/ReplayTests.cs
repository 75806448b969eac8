using System.Linq;
using LLPlayerStandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace TaldeVik.Tests.OldVersion
{
    public class ReplayTests : OldVersionTest
    {
        public ReplayTests() : base("MainMenu")
        {
        }

        static GameObject Under(string root, string path)
        {
            return GameObject.Find(root).transform.Find(path).gameObject;
        }

        static string[] CategoryNames()
        {
            return Enumerable.Range(0, 3).Select(i => Under("ReplayMenu", "UI/Categories/Category" + i + "/Content/Text").GetComponent<Text>().text).ToArray();
        }

        /// <summary>The clip rows shown, in list order (the first row and its clones under the grid).</summary>
        static ListItemReplayVideo[] ShownClipRows()
        {
            return Under("ReplayMenu", "UI/Clips/Rows").GetComponentsInChildren<ListItemReplayVideo>()
                .Where(row => row.root.activeSelf).ToArray();
        }

        /// <summary>Whether a native player plays this stream.</summary>
        static bool Playing(string uri)
        {
            return AndroidJavaObject.Made.Select(o => o.StandIn).OfType<LLPlayer>().Any(p => p.Uri != null && p.Uri.StartsWith(uri) && p.Playing);
        }

        /// <summary>Whether a native player was opened on this stream.</summary>
        static bool Opened(string uri)
        {
            return AndroidJavaObject.Made.Select(o => o.StandIn).OfType<LLPlayer>().Any(p => p.Uri == uri);
        }

        /// <summary>Signs the device in (the stadium's POVs ask for a token), enters the game and waits for the stadium's first view.</summary>
        void EnterTheGame()
        {
            LobbyReady();
            Backend.AuthorizeDevice("tvprovider", SystemInfo.deviceUniqueIdentifier);
            AuthManager.Instance.SendMessage("OnApplicationPause", false);
            Assert.True(Until(() => AuthManager.Instance.IsAuthorized()));
            ClickCard("Home FC");
            Assert.True(Until(() => ActiveScene == "Suite" && GameObject.Find("ReplayMenu") != null
                && Under("ReplayMenu", "UI").activeSelf && ShownClipRows().Length > 0 && CategoryNames()[0] != ""), "menu");
            // A stadium view change ends a replay: the first view is on before a replay is chosen.
            Assert.True(Until(() => POVManager.Instance.currentPOV != null && Playing("http://127.0.0.1:5080/videos/soccer-classic/")));
        }

        [Fact]
        public void TheStadiumsReplayMenuListsTheGamesReplaysAndPlaysTheChosenOne()
        {
            EnterTheGame();

            // The game's replaysURL was loaded on entering: its categories, the first one chosen.
            Assert.Equal(new[] { "Highlights", "Interviews", "Skills" }, CategoryNames());
            var rows = ShownClipRows();
            Assert.Equal(new[] { "First goal", "Great save" }, rows.Select(row => row.textObject.text));
            Assert.Equal("1:35", rows[0].duration.text.text);
            Assert.True(rows[0].videoTag.root.activeSelf);
            Assert.Equal("1st half", rows[0].videoTag.text.text);

            // Choosing a clip plays its first POV on the replay screen; its other POV gets a pin.
            rows[0].vrButton.InvokeOnClick();
            var player = Under("ReplayMenu", "ReplayMoviePlayer").GetComponent<MoviePlayer>();
            Assert.True(Until(() => Opened("http://127.0.0.1:5080/videos/blank.m3u8?v=goal-1-wide")));
            Assert.Equal("http://127.0.0.1:5080/videos/blank.m3u8?v=goal-1-wide", player.GetVideoData().uri);
            Assert.True(Under("ReplayMenu", "ReplayScreen").activeSelf);
            Assert.True(rows[0].activeState.activeSelf);
            var pins = Under("ReplayMenu", "UI/Clips/MiniStadium/Pins").transform;
            Assert.Equal(1, pins.childCount);
            Assert.True(Until(() => Playing("http://127.0.0.1:5080/videos/blank.m3u8?v=goal-1-wide")), "plays");

            // The pin switches to its POV.
            pins.GetChild(0).GetComponent<VRButton>().InvokeOnClick();
            Assert.True(Until(() => player.GetVideoData().uri == "http://127.0.0.1:5080/videos/blank.m3u8?v=goal-1-net" && Opened("http://127.0.0.1:5080/videos/blank.m3u8?v=goal-1-net")));
        }

        [Fact]
        public void ACategoryShowsOnlyItsClipsAndAnEmptyOneTheComeBackNotice()
        {
            EnterTheGame();
            var placeholder = Under("ReplayMenu", "UI/Clips/Placeholder");

            // A clip with no length hides its duration badge.
            Under("ReplayMenu", "UI/Categories/Category1/Content/SelectButton").GetComponent<VRButton>().InvokeOnClick();
            Assert.True(Until(() => ShownClipRows().Length == 1));
            // The dropdown's title names the picked category.
            Assert.Equal("Interviews", Under("ReplayMenu", "UI/Categories/Dropdown/Title").GetComponent<Text>().text);
            Assert.Equal("The coach", ShownClipRows()[0].textObject.text);
            Assert.False(ShownClipRows()[0].duration.root.activeSelf);
            Assert.False(placeholder.activeSelf);

            Under("ReplayMenu", "UI/Categories/Category2/Content/SelectButton").GetComponent<VRButton>().InvokeOnClick();
            Assert.True(Until(() => ShownClipRows().Length == 0));
            Assert.True(placeholder.activeSelf);
            Assert.Equal("Come back soon to see clips and highlights.", placeholder.GetComponentInChildren<Text>().text);
        }
    }
}

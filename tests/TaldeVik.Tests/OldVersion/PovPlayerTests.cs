using System;
using System.Linq;
using LLPlayerStandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace TaldeVik.Tests.OldVersion
{
    /// <summary>
    /// The older game scene's POV player: a game card of the lobby enters "Suite", where POVManager plays
    /// each POV's stream on the stadium MoviePlayer (the native player, LLPlayer, with the stream's token),
    /// DVRController seeks and VideoStateDialog reports errors.
    /// </summary>
    public class PovPlayerTests : MainMenuTest
    {
        const string Server = "http://127.0.0.1:5080/";
        const string AkamaiToken = "hdnts=exp=4070908800~acl=/*~hmac=local";

        // The app's own network flags are statics that outlive a test's engine (a new app run starts
        // disconnected): each test starts and ends disconnected, so entering a game connects anew.
        public PovPlayerTests()
        {
            NetworkUtils.Disconnect();
        }

        public override void Dispose()
        {
            NetworkUtils.Disconnect();
            base.Dispose();
        }

        static LLPlayer[] Players()
        {
            return AndroidJavaObject.Made.Select(o => o.StandIn).OfType<LLPlayer>().ToArray();
        }

        void SignIn()
        {
            Assert.True(Until(() => AuthManager.Instance != null && AuthManager.Instance.AuthInitialised()));
            Backend.AuthorizeDevice("tvprovider", SystemInfo.deviceUniqueIdentifier);
            AuthManager.Instance.SendMessage("OnApplicationPause", false);
            Assert.True(Until(() => AuthManager.Instance.IsAuthorized()));
        }

        static void Enter(string homeTeamName)
        {
            Assert.True(Until(() => CardItems().Length == 2 && AuthManager.Instance.AuthInitialised()));
            ClickCard(homeTeamName);
            Assert.True(Until(() => SceneManager.GetActiveScene().name == "Suite" && POVManager.Instance != null));
        }

        static Button[] DvrButtons(out DVRScreenMenu menu)
        {
            // Cardboard in magic window: the DVR controller uses the flat-screen menu.
            menu = UnityEngine.Object.FindObjectOfType<DVRScreenMenu>();
            return new[] { "liveButton", "rewindButton", "forwardButton" }
                .Select(name => (Button)typeof(DVRScreenMenu).GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(UnityEngine.Object.FindObjectOfType<DVRScreenMenu>()))
                .ToArray();
        }

        [Fact]
        public void EachPovPlaysItsOwnStreamWithItsTokenAndAPinSwitchesToItsPov()
        {
            SignIn();
            Enter("Home FC");

            // The first POV of the game plays first: its "akamai" stream with the token appended.
            Assert.True(Until(() => Players().Length == 1 && Players()[0].Playing));
            var midfield = Players()[0];
            Assert.Equal("midfield", POVManager.Instance.currentPOV.ID);
            Assert.Equal(Server + "videos/soccer-classic/midfield.m3u8?" + AkamaiToken, midfield.Uri);
            Assert.Null(midfield.Token);
            Assert.Equal(2, midfield.Format);

            // Its pin leads to the goal line: the old stream is released, its played seconds are
            // logged, the new one ("zentatia_epg") gets its token as the player's API token.
            midfield.Invoke("seekTo", new object[] { 30000L }, out _);
            POVManager.Instance.PovInstances["goal-line"].vrButton.InvokeOnClick();
            Assert.True(Until(() => Players().Length == 2 && Players()[1].Playing));
            Assert.True(midfield.Released);
            var stopped = Amazon.MobileAnalytics.MobileAnalyticsManager.MobileAnalyticsManager.GetOrCreateInstance("YOUR_PROD_APP_ID", null, null).RecordedEvents.Last(e => e.EventType == "VODStopped");
            Assert.InRange(stopped.Metrics["VideoSeconds"], 30, 31);
            var goalLine = Players()[1];
            Assert.Equal(Server + "videos/soccer-classic/goal-line.m3u8", goalLine.Uri);
            Assert.Equal("epg-local-token", goalLine.Token);
            Assert.Equal("goal-line", POVManager.Instance.currentPOV.ID);
            Assert.Equal(new[] { "midfield" }, POVManager.Instance.PovInstances.Keys.ToArray());

            // A live game has no DVR on this platform: the menu stays hidden after the POV switch.
            Assert.Null(UnityEngine.Object.FindObjectOfType<DVRScreenMenu>());
        }

        [Fact]
        public void DvrSeeksThirtySecondsBackAndForthWithinAPastGamesVideo()
        {
            SignIn();
            Enter("Player One");
            Assert.True(Until(() => Players().Length == 1 && Players()[0].Playing));
            var player = Players()[0];
            Assert.Equal(Server + "videos/tennis-final/baseline.m3u8?" + AkamaiToken, player.Uri);
            player.Duration = 100000;

            // A past game: no live button, rewind and forward open.
            DVRScreenMenu menu;
            var buttons = DvrButtons(out menu);
            Assert.True(menu.gameObject.activeSelf);
            Assert.False(buttons[0].gameObject.activeSelf);
            Assert.True(buttons[1].gameObject.activeSelf && buttons[1].interactable);
            Assert.True(buttons[2].gameObject.activeSelf && buttons[2].interactable);

            player.Invoke("seekTo", new object[] { 50000L }, out _);
            buttons[1].onClick.Invoke();
            Assert.InRange(player.Position, 20000, 20500);
            buttons[2].onClick.Invoke();
            Assert.InRange(player.Position, 50000, 50500);

            // Not before the start, not past the end; rewinding stays open on a past game.
            buttons[1].onClick.Invoke();
            buttons[1].onClick.Invoke();
            Assert.Equal(0, player.Position);
            Assert.True(buttons[1].interactable);
            player.Invoke("seekTo", new object[] { 90000L }, out _);
            buttons[2].onClick.Invoke();
            Assert.Equal(100000, player.Position);
        }

        [Fact]
        public void AStreamWithoutItsTokenFallsBackToTheNextStreamOrShowsTheVideoError()
        {
            // Not signed in: the game needs no sign-in, but its streams' tokens are refused.
            Enter("Home FC");

            // The midfield's "akamai" stream can't get its token: the next stream of its list plays.
            Assert.True(Until(() => Players().Length == 1 && Players()[0].Playing));
            Assert.Equal(Server + "videos/blank.m3u8", Players()[0].Uri);
            Assert.Null(((SolveTor.GameDatabase)GameDataManager.instance.database).accountTokens);

            // The goal line has one stream only: nothing plays and the dialog tells of it.
            POVManager.Instance.PovInstances["goal-line"].vrButton.InvokeOnClick();
            var dialog = UnityEngine.Object.FindObjectOfType<VideoStateDialog>();
            var canvas = dialog.GetComponent<CanvasGroup>();
            Assert.True(Until(() => POVManager.Instance.currentPOV.ID == "goal-line" && canvas.alpha == 1f));
            Assert.Equal("Video unavailable", dialog.transform.Find("Title").GetComponent<Text>().text);
            Assert.Single(Players());
            Assert.True(Players()[0].Released);
        }

        [Fact]
        public void ATokenThatExpiresWithinTwoMinutesIsFetchedAgainBeforeTheStreamOpens()
        {
            SignIn();
            Post("api/v2/accounttokens", "{\"akamai\": {\"token\": \"old\", \"expiresAt\": \"" + DateTime.Now.AddSeconds(90).ToString("o") + "\"}}");
            Enter("Player One");

            // The game's tokens came with the game; by the time the stream opens the backend has new ones.
            var database = (SolveTor.GameDatabase)GameDataManager.instance.database;
            Assert.True(Until(() => database.accountTokens != null));
            Assert.Equal("old", database.accountTokens.akamai.token);
            Post("api/v2/accounttokens", "{\"akamai\": {\"token\": \"renewed\", \"expiresAt\": \"" + DateTime.Now.AddHours(1).ToString("o") + "\"}}");

            Assert.True(Until(() => Players().Length == 1));
            Assert.Equal(Server + "videos/tennis-final/baseline.m3u8?renewed", Players()[0].Uri);
        }

        [Fact]
        public void InCalibrationModeAPinFollowsTheGazeUntilTappedAndTheScreenMovesWithTheChosenParameter()
        {
            // Calibration mode, switched on by hand (as DebugCommandManager's switches are).
            Assert.True(Until(() => DebugCommandManager.Instance != null));
            DebugCommandManager.Instance.debugCommands.calibrationMode = true;
            SignIn();
            Enter("Home FC");
            Assert.True(Until(() => Players().Length == 1 && Players()[0].Playing));
            var calibrators = GameObject.Find("DebugCalibrators").transform;
            var pinButton = calibrators.Find("PinButton0");
            Assert.Equal("goal-line", pinButton.Find("Text").GetComponent<Text>().text);
            Assert.False(calibrators.Find("PinButton1").gameObject.activeSelf);

            // The goal-line pin: a swipe right moves it 5 further each frame while it follows the gaze.
            var pin = POVManager.Instance.currentPOV.pins[0];
            var root = POVManager.Instance.CameraRoot;
            pinButton.GetComponent<VRButton>().InvokeOnClick();
            Input.SetAxis("Mouse X", 1f);
            EngineLoop.Step();
            EngineLoop.Step();
            EngineLoop.Step();
            Input.SetAxis("Mouse X", 0f);
            EngineLoop.Step();
            Assert.Equal(115, pin.distance);
            var gaze = Camera.main.transform.forward;
            Assert.Equal(0f, Vector3.Distance(root.position + gaze * 115, POVManager.Instance.PovInstances["goal-line"].transform.position), 2);

            // A tap fixes the position; after 0.2 s the pipe's end follows the gaze until the next tap.
            Input.ReleaseButton("Tap");
            EngineLoop.Step();
            EngineLoop.Step();
            root.rotation = Quaternion.Euler(0f, 90f, 0f);
            EngineLoop.Run(0.3f);
            Assert.Equal(0f, Vector3.Distance(gaze, pin.position), 2);
            Assert.True(pin.usePipes);
            Assert.Equal(0f, Vector3.Distance(Camera.main.transform.forward, pin.pipeTargetPosition), 2);
            Input.ReleaseButton("Tap");
            EngineLoop.Run(1.5f);
            Assert.False(UnityEngine.Object.FindObjectOfType<TaldeVik.Crosshair.Crosshair>().isDummy);

            // The screen: "xy" moves it by the drag after a tenth of a second; the x toggle drops that axis.
            Func<Vector3> screen = () => POVManager.Instance.currentPOV.screen.position;
            calibrators.Find("xy").GetComponent<VRButton>().InvokeOnClick();
            var start = screen();
            Input.SetAxis("Mouse X", 1f);
            Input.SetAxis("Mouse Y", 1f);
            EngineLoop.Run(0.5f);
            var moved = screen() - start;
            Assert.True(moved.x > 10f);
            Assert.Equal(moved.x, moved.y);
            Assert.Equal(0f, Vector3.Distance(root.position + screen(), Field<Transform>(POVManager.Instance, "screenTransform").position), 2);
            calibrators.Find("Axisx").GetComponent<VRButton>().InvokeOnClick();
            EngineLoop.Run(0.5f);
            Assert.Equal(start.x + moved.x, screen().x);
            Assert.True(screen().y - start.y > moved.y + 10f);
        }
    }
}

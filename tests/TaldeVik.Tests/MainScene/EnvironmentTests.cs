using System.Collections.Generic;
using System.Linq;
using System.Net;
using TaldeVik.Data;
using TaldeVik.Data.Repositories;
using TaldeVik.Environment;
using TaldeVik.Screen;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace TaldeVik.Tests.MainScene
{
    using MediaPlayer = RenderHeads.Media.AVProVideo.MediaPlayer;

    /// <summary>The main scene with the environment's helpers: opening a content as the home does, the player.</summary>
    public abstract class EnvironmentTest : MainSceneTest
    {
        protected static EnvironmentProvider Environment
        {
            get { return Scene.Resolve<EnvironmentProvider>(); }
        }

        protected static MediaPlayer Player
        {
            get { return Scene.Resolve<MediaPlayer>(); }
        }

        protected static bool Playing(string videoId)
        {
            return Player.VideoPath != null && Player.VideoPath.EndsWith("?v=" + videoId);
        }

        /// <summary>The loaded objects active under a scene object (its venues, its seating).</summary>
        protected static string[] ActiveUnder(string root)
        {
            return GameObject.Find(root).GetComponentsInChildren<Transform>().Where(t => t.gameObject.activeInHierarchy && t.name.EndsWith("(Clone)")).Select(t => t.name).OrderBy(n => n).ToArray();
        }
    }

    /// <summary>The environment of the main scene: opening a content's video in its venue, and the watchdog on its POVs.</summary>
    public class EnvironmentTests : EnvironmentTest
    {
        [Fact]
        public void OpeningAContentPlaysItsFirstPovInItsVenueAndItsPinSwitchesToTheOtherPov()
        {
            Open("stadium-1");

            Assert.True(Until(() => ActiveUnder("Seating").Length == 2));
            var content = Environment.CurrentContent.Value;
            Assert.Equal(new[] { "s1-cam1", "s1-cam2" }, content.ContentVideos.Select(v => v.VideoId));
            BaseGameData game = null;
            Scene.Resolve<IGameDataRepository>().Find(new GameDataIdSpec("stadium-1")).Subscribe(g => game = g);
            Assert.Equal("North United v South City", game.name);
            Assert.Equal("180", Scene.Resolve<ScreenProvider>().CurrentProjection.Value);
            Assert.True(Playing("s1-cam1"));
            Assert.Null(Player.OpenedHttpHeaderJson);
            Assert.Equal(new[] { "stadium-venue(Clone)", "stadium-window(Clone)" }, ActiveUnder("Venues"));
            Assert.Equal(new[] { "DoubleSeat(Clone)", "SingleSeat(Clone)" }, ActiveUnder("Seating"));

            var pin = Object.FindObjectsOfType<POVButtonUI>().Single();
            pin.button.onClick.Invoke();

            Assert.True(Until(() => Playing("s1-cam2")));
            var screen = Scene.Resolve<DynamicScreen>().GetComponentsInChildren<MeshRenderer>().Single(r => r.enabled);
            Assert.True(Until(() => System.Math.Abs(screen.transform.rotation.eulerAngles.y - 15f) < 0.01f));
            Assert.True(Until(() => ActiveUnder("Venues").SequenceEqual(new[] { "stadium-venue(Clone)" })));
        }

        [Fact]
        public void TheScreenFollowsTheVideosProjection()
        {
            // A TV channel: the 2D screen (the morphing screen, bent to the IMAX shape), opened with the authorization header.
            Open("rsn-ch1");
            Assert.True(Until(() => Playing("rsn-ch1")));
            var morphing = Scene.Resolve<DynamicScreen>().GetComponentInChildren<SkinnedMeshRenderer>();
            Assert.True(morphing.enabled);
            Assert.True(Until(() => morphing.GetBlendShapeWeight(0) == 100f && morphing.material.GetColor("_Color").a == 1f));
            Assert.Equal("2dScreen", Scene.Resolve<ScreenProvider>().CurrentProjection.Value);
            Assert.Equal("{ \"Authorization\": \"\" }", Player.OpenedHttpHeaderJson);
            Assert.True(Until(() => ActiveUnder("Venues").SequenceEqual(new[] { "theater-venue(Clone)" })));

            // A 360 replay: the sphere, and no venue around it.
            Open("r360-01");
            Assert.True(Until(() => Playing("r360-01")));
            Assert.True(Until(() => morphing.material.GetColor("_Color").a == 0f));
            Assert.True(GameObject.Find("Sphere").activeInHierarchy);
            Assert.Null(Player.OpenedHttpHeaderJson);
            Assert.Empty(ActiveUnder("Venues"));
        }

        /// <summary>Makes the backend answer the TV channel's POVs with one POV whose video list is the given one.</summary>
        void ServeTheaterPovs(string videoDataList)
        {
            var povs = "{\"povs\": {\"elements\": [{\"ID\": \"rsn-ch1\", \"isReplays\": false, \"videoDataList\": [" + videoDataList + "], \"pins\": [], " +
                "\"unity_assets\": [{\"name\": \"theater-venue\", \"type\": \"venue\", \"sport\": \"nhl-hockey\", \"isPersistent\": false, " +
                "\"asset_bundle\": {\"version\": 1, \"type\": \"venueAsset\", \"asset_bundle_files\": [{\"file\": \"{server}/bundles/theater-venue.unity3d\", \"platform\": \"Android\", \"quality\": \"HD\"}]}}]}]}}";
            using (var client = new WebClient())
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                client.UploadString(Backend.Prefix + "api/v2/games/rsn-theater/povs/", "PUT", povs);
            }
        }

        static Transform Dialog
        {
            get { return GameObject.Find("CenterErrorDialog").transform.Find("Dialog"); }
        }

        static string DialogBody
        {
            get { return Dialog.Find("Body").GetComponent<Text>().text; }
        }

        /// <summary>Runs the frames up to just before the watchdog's next check (one every 20 s of time from the start);
        /// the check's request then comes in on the following frames.</summary>
        static void RunToTheWatchdogsNextCheck()
        {
            var next = ((float)System.Math.Floor(Time.unscaledTime / 20f) + 1f) * 20f;
            EngineLoop.Run(next - Time.unscaledTime - 0.25f);
        }

        /// <summary>A TV channel playing, with the watchdog on (as the moments tab leaves it when it closes).</summary>
        static EnvironementErrorCatcher WatchTheTvChannel()
        {
            Open("rsn-ch1");
            Assert.True(Until(() => Playing("rsn-ch1")));
            var watchdog = Scene.Resolve<EnvironementErrorCatcher>();
            watchdog.SkipErrorCatch = false;
            return watchdog;
        }

        [Fact]
        public void AVideoWhoseUrlChangedOnTheBackendShowsTheDialogThenTheSceneReloads()
        {
            WatchTheTvChannel();
            ServeTheaterPovs("{\"id\": \"rsn-ch1\", \"uri\": \"{server}/videos/blank.m3u8?v=rsn-ch1-backup\", \"format\": \"hls\", \"isLive\": true}");
            var scene = SceneManager.GetActiveScene();

            RunToTheWatchdogsNextCheck();
            Assert.True(Until(() => Dialog.gameObject.activeSelf));
            Assert.Equal("This video has been replaced", DialogBody);
            Assert.True(Dialog.Find("Accept").gameObject.activeSelf);
            Assert.Equal(scene, SceneManager.GetActiveScene());

            EngineLoop.Run(5f);
            Assert.True(Until(() => SceneManager.GetActiveScene() != scene && SceneManager.GetActiveScene().name == "Taldevik"));
            Assert.True(Until(() => Playing("rsn-ch1")));
        }

        [Fact]
        public void TheWatchdogLeavesAnUnchangedVideoAloneAndBlacklistsAnUnpublishedOne()
        {
            var watchdog = WatchTheTvChannel();
            var results = new List<string>();
            Application.LogCallback watch = (text, stack, type) =>
            {
                if (text.StartsWith("[EnvironementErrorCatcher] Result:")) results.Add(text);
            };
            Application.logMessageReceived += watch;

            RunToTheWatchdogsNextCheck();
            Assert.True(Until(() => results.Count == 1));
            Assert.StartsWith("[EnvironementErrorCatcher] Result: False", results[0]);
            Assert.False(Dialog.gameObject.activeSelf);

            ServeTheaterPovs("");
            var scene = SceneManager.GetActiveScene();
            RunToTheWatchdogsNextCheck();
            Assert.True(Until(() => Dialog.gameObject.activeSelf));
            Assert.Equal("This video is no longer available", DialogBody);
            Assert.True(watchdog.IsCurrentEnvironementBlackListed());
            EngineLoop.Run(5f);
            Assert.Equal(scene, SceneManager.GetActiveScene());
            Application.logMessageReceived -= watch;
        }
    }
}

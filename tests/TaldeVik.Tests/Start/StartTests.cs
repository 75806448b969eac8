using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Reflection;
using Amazon.MobileAnalytics.MobileAnalyticsManager;
using Redux;
using RenderHeads.Media.AVProVideo;
using TaldeVik.ApplicationActions;
using TaldeVik.Configuration;
using TaldeVik.Deeplinking;
using TaldeVik.Host;
using TaldeVik.Services.VrInput;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Zenject;

namespace TaldeVik.Tests.Start
{
    using MediaPlayer = RenderHeads.Media.AVProVideo.MediaPlayer;

    /// <summary>The start as the Host joins it: ProjectContext from the settings, then the scene table.</summary>
    public class StartTests : EngineTest
    {
        public class FetchSpy : State<FetchSpy>
        {
            public int Fetches;

            protected override List<IReducer<FetchSpy>> GetReducers()
            {
                return new List<IReducer<FetchSpy>> { ReducerUtils<FetchSpy>.GenerateReducer<FetchSettings>((s, a) => { s.Fetches++; return s; }) };
            }
        }

        public StartTests()
        {
            typeof(ConfigurationManager).GetField("_buildConfiguration", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            EventManager.RemoveAllListeners();
        }

        static string Scene
        {
            get { return SceneManager.GetActiveScene().name; }
        }

        static FetchSpy Boot()
        {
            SceneTable.Register();
            SceneTable.BuildProjectContext();
            var spy = new FetchSpy();
            ProjectContext.Instance.Container.Inject(spy);
            spy.Initialize();
            SceneManager.LoadScene(SceneTable.FirstScene);
            EngineLoop.Step();
            EngineLoop.Step();
            return spy;
        }

        static T Find<T>(string name) where T : Component
        {
            return Resources.FindObjectsOfTypeAll<T>().First(c => c.name == name);
        }

        [Fact]
        public void TheProjectContextStartsAndFetchesTheSettingsFromTheConfiguredServer()
        {
            using (var server = new HttpListener())
            {
                server.Prefixes.Add("http://127.0.0.1:5080/");
                server.Start();
                string asked = null;
                server.BeginGetContext(result =>
                {
                    var context = server.EndGetContext(result);
                    asked = context.Request.Url.AbsolutePath + " " + context.Request.Headers["Accept-Language"];
                    var body = Encoding.UTF8.GetBytes("{\"name\":\"TaldeVik\",\"settings\":{\"mainMenuPollInterval\":30,\"unityAssets\":[]}}");
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }, null);

                SceneTable.Start();
                EngineLoop.Step();
                var state = ProjectContext.Instance.Container.Resolve<ApplicationState>();
                Assert.True(EngineLoop.RunUntil(() => state.Settings.Value != null, 10));
                EngineLoop.Step();
                Assert.StartsWith("/api/v2/applications/taldevik-vr", asked);
                Assert.Equal(30, state.Settings.Value.mainMenuPollInterval);
                Assert.False(state.IsLoading.Value);

                // The ProjectContext is made in scene "Start": the session's first event is logged there.
                var events = MobileAnalyticsManager.GetOrCreateInstance(ConfigurationManager.BuildConfiguration.AmazonAnalyticsProdAppId, null, null).RecordedEvents;
                Assert.True(EngineLoop.RunUntil(() => events.Any(e => e.EventType == "FocusSessionStart"), 10));
                Assert.Equal("Start", events.First(e => e.EventType == "FocusSessionStart").Attributes["SceneID"]);
                Assert.DoesNotContain(Warnings, w => w.Contains("invalid data"));
            }
        }

        [Fact]
        public void FirstRunWaitsForAPartnerThenFetchesSettingsStoresTheFlagAndOpensModeSelect()
        {
            var spy = Boot();
            Assert.Equal("Start", Scene);
            Assert.Equal(0, spy.Fetches);

            Object.FindObjectOfType<BackendConfigurationSetter>().SetDALTETECConfiguration();
            EngineLoop.Step();
            Assert.Equal(1, spy.Fetches);
            Assert.Equal("true", PlayerPrefs.GetString("CONFIGURATION_HAS_BEEN_SETUP"));
            Assert.Equal("daltetec-vr", ConfigurationManager.BuildConfiguration.ClientId);
            Assert.Equal("CardboardModeSelect", Scene);
        }

        [Theory]
        [InlineData("Dalvedor-VR", "dalvedor-vr", "CardboardModeSelect")]
        [InlineData("someone-else", "taldevik-vr", "Start")]
        public void ADeepLinkWithAPartnerClientIdConfiguresTheBackendAndAnyOtherChangesNothing(string clientId, string expectedClient, string expectedScene)
        {
            var spy = Boot();
            var args = ScriptableObject.CreateInstance<DeeplinksArgs>();
            args.tormetro_client_id = clientId;
            args.RaiseDeeplinkReceived();
            EngineLoop.Step();
            Assert.Equal(expectedClient, ConfigurationManager.BuildConfiguration.ClientId);
            Assert.Equal(expectedScene, Scene);
            Assert.Equal(expectedScene == "Start" ? 0 : 1, spy.Fetches);
            Assert.Equal(expectedScene == "Start" ? "false" : "true", PlayerPrefs.GetString("CONFIGURATION_HAS_BEEN_SETUP", "false"));
        }

        [Fact]
        public void AStoredFlagGoesStraightOn()
        {
            PlayerPrefs.SetString("CONFIGURATION_HAS_BEEN_SETUP", "true");
            var spy = Boot();
            Assert.Equal("CardboardModeSelect", Scene);
            Assert.Equal(1, spy.Fetches);
        }

        [Fact]
        public void ModeSelectOnAPhoneWaitsForTheChoiceThenOpensTheSplash()
        {
            PlayerPrefs.SetString("CONFIGURATION_HAS_BEEN_SETUP", "true");
            Boot();
            EngineLoop.Step();
            var vr = Find<Button>("VR");
            Assert.True(vr.gameObject.activeInHierarchy);
            Assert.Equal("CardboardModeSelect", Scene);

            vr.onClick.Invoke();
            EngineLoop.Step();
            Assert.Equal("SplashScreen", Scene);
            Assert.False(ProjectContext.Instance.Container.Resolve<IVrHeadset>().IsMagicWindow);
        }

        [Fact]
        public void ModeSelectOnATabletGoesStraightToTheSplashInMagicWindow()
        {
            UnityEngine.Screen.width = 2560;
            UnityEngine.Screen.height = 1600;
            PlayerPrefs.SetString("CONFIGURATION_HAS_BEEN_SETUP", "true");
            Boot();
            EngineLoop.Step();
            Assert.Equal("SplashScreen", Scene);
            Assert.True(ProjectContext.Instance.Container.Resolve<IVrHeadset>().IsMagicWindow);
        }

        [Theory]
        [InlineData(SystemLanguage.French, "telroria-vr-fr")]
        [InlineData(SystemLanguage.English, "taldevik-vr")]
        public void TheOtherBuildsSetterPicksTheClientByLanguageAndFetches(SystemLanguage language, string clientId)
        {
            Application.systemLanguage = language;
            SceneTable.Register();
            SceneTable.BuildProjectContext();
            var spy = new FetchSpy();
            ProjectContext.Instance.Container.Inject(spy);
            spy.Initialize();
            LoadScene("TelroriaStart", () =>
            {
                new GameObject("SceneContext").AddComponent<SceneContext>();
                new GameObject("Setter").AddComponent<MiriTro.TELRORIABackendSetter>();
            });
            EngineLoop.Step();
            Assert.Equal(clientId, PlayerPrefs.GetString("ClientId"));
            Assert.Equal(1, spy.Fetches);
            Assert.Equal("CardboardModeSelect", Scene);
        }

        static void LoadOtherSplash()
        {
            SceneTable.Register();
            SceneTable.BuildProjectContext();
            LoadScene("OtherSplash", () =>
            {
                var go = new GameObject("Splash");
                go.SetActive(false);
                var player = go.AddComponent<SplashscreenPlayer>();
                SceneTable.Set(player, "videoPlayer", go.AddComponent<UnityEngine.Video.VideoPlayer>());
                SceneTable.Set(player, "skipButton", new GameObject("Skip").AddComponent<Button>());
                SceneTable.Set(player, "EntitlementErrorDialog", new GameObject("EntitlementError"));
                go.SetActive(true);
            });
        }

        [Fact]
        public void TheOtherSplashPlaysEachConfiguredClipThenOpensTaldevik()
        {
            var clip = new UnityEngine.Video.VideoClip();
            clip.length = 1;
            ConfigurationManager.BuildConfiguration.SplashscreenVideos = new List<SplashscreenVideo>
            {
                new SplashscreenVideo { VideoClip = clip, canBeSkipped = false },
                new SplashscreenVideo { VideoClip = clip, canBeSkipped = true }
            };
            LoadOtherSplash();
            var skip = Find<Button>("Skip");
            Assert.False(skip.gameObject.activeSelf);
            EngineLoop.Run(1.1f);
            Assert.True(skip.gameObject.activeSelf);
            skip.onClick.Invoke();
            EngineLoop.Step();
            Assert.Equal("Taldevik", Scene);
        }

        [Fact]
        public void TheOtherSplashStopsOnTheErrorDialogWhenTheEntitlementIsRefused()
        {
            ConfigurationManager.BuildConfiguration.OculusPlatformTools = true;
            LoadOtherSplash();
            EngineLoop.Run(2f);
            Assert.True(GameObject.Find("EntitlementError") != null);
            Assert.Equal("OtherSplash", Scene);
        }

        /// <summary>A returning user picks magic window and waits out the splash.</summary>
        static void OpenSplashAndWait()
        {
            PlayerPrefs.SetString("CONFIGURATION_HAS_BEEN_SETUP", "true");
            Boot();
            EngineLoop.Step();
            Find<Button>("MagicWindow").onClick.Invoke();
            EngineLoop.Step();
            Assert.Equal("SplashScreen", Scene);
            EngineLoop.Run(3.1f);
        }

        [Fact]
        public void SplashPlaysTheTutorialOnceAndThenOpensTaldevik()
        {
            OpenSplashAndWait();
            var skip = Find<Button>("Skip");
            Assert.True(skip.gameObject.activeInHierarchy);
            var player = Object.FindObjectOfType<MediaPlayer>();
            player.Events.Invoke(player, MediaPlayerEvent.EventType.FinishedPlaying, default(ErrorCode));
            EngineLoop.Step();
            Assert.Equal("Taldevik", Scene);
            Assert.Equal(1, PlayerPrefs.GetInt("TutorialComplete", 0));

            SceneManager.LoadScene("SplashScreen");
            EngineLoop.Run(3.1f);
            EngineLoop.Step();
            Assert.Equal("Taldevik", Scene);
        }

        [Fact]
        public void SkippingTheTutorialMarksItCompleteAndOpensTaldevik()
        {
            OpenSplashAndWait();
            Find<Button>("Skip").onClick.Invoke();
            EngineLoop.Step();
            Assert.Equal("Taldevik", Scene);
            Assert.Equal(1, PlayerPrefs.GetInt("TutorialComplete", 0));
        }
    }
}

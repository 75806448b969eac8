using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Amazon.MobileAnalytics.MobileAnalyticsManager;
using LorraRex;
using TaldeVik.Analytics;
using TaldeVik.Notifications;
using TaldeVik.States;
using TaldeVik.Tabs.Angles;
using TaldeVik.Tests.MainScene;
using Taldevik.Navigation;
using TaldeVik.Deeplinking;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zenject;

namespace TaldeVik.Tests.Services
{
    /// <summary>The app-wide services as the program joins them: the ProjectContext's installers and the scenes' objects.</summary>
    public class ServicesTests : MainSceneTest
    {
        static DiContainer Project { get { return ProjectContext.Instance.Container; } }

        static Text DialogTitle(string viewName)
        {
            return GameObject.Find(viewName).GetComponentsInChildren<Text>(true).First(t => t.name == "Title");
        }

        [Fact]
        public void Localization_PreloadedLinesThenTheDownloadedFileShowInLocTextfields()
        {
            Assert.Equal("Angles", LocManager.LocalizeString("TABLE_MENU_ANGLES"));
            // The settings' language_csv is downloaded once its ETag is new: its lines override and add.
            Assert.True(Until(() => LocManager.LocalizeString("TABLE_MENU_REPLAYS") == "Replays"));
            Assert.Equal("Schedule", LocManager.LocalizeString("TABLE_MENU_PROGRAM"));
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "WebLocLines.csv")));

            var label = new GameObject("Label").AddComponent<Text>();
            label.gameObject.AddComponent<LocTextfield>().locID = "TABLE_MENU_PROGRAM";
            var meshLabel = new GameObject("MeshLabel").AddComponent<TMPro.TextMeshProUGUI>();
            meshLabel.gameObject.AddComponent<LocTextMeshfield>().locID = "TABLE_MENU_ANGLES";
            EngineLoop.Step();
            Assert.Equal("Schedule", label.text);
            Assert.Equal("Angles", meshLabel.text);
            Assert.Equal(string.Empty, LocManager.LocalizeString("NO_SUCH_ID"));
        }

        [Fact]
        public void Localization_SupportedCultureLoadsItsFileAndOthersFallBackToTheDefault()
        {
            try
            {
                Application.systemLanguage = SystemLanguage.French;
                Assert.Equal("fr", LocUtils.GetCurrentCultureInfoSupportedByLocalization().TwoLetterISOLanguageName);
                var french = new LocManager();
                Project.Inject(french);
                french.Initialize();
                Assert.Equal("Temps forts", LocManager.LocalizeString("TABLE_MENU_HIGHLIGHTS"));

                Application.systemLanguage = SystemLanguage.German;
                Assert.Equal("en", LocUtils.GetCurrentCultureInfoSupportedByLocalization().TwoLetterISOLanguageName);
                var fallback = new LocManager();
                Project.Inject(fallback);
                fallback.Initialize();
                Assert.Equal("Highlights", LocManager.LocalizeString("TABLE_MENU_HIGHLIGHTS"));
            }
            finally
            {
                Application.systemLanguage = SystemLanguage.English;
            }
        }

        [Fact]
        public void Notifications_NetworkLossShowsTheCentreDialogAndReconnectingClosesIt()
        {
            var state = Project.Resolve<NetworkState>();
            Application.internetReachability = NetworkReachability.NotReachable;
            Assert.True(Until(() => state.Reachability.Value == NetworkReachability.NotReachable));
            var dialog = GameObject.Find("CenterErrorDialog").GetComponent<SimpleNotificationView>();
            Assert.True(Until(() => DialogTitle("CenterErrorDialog").text == LocManager.LocalizeString("TZ0PKLO6GU")
                                    && dialog.GetComponentsInChildren<Transform>(true).First(t => t.name == "Dialog").gameObject.activeSelf));

            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Assert.True(Until(() => !dialog.GetComponentsInChildren<Transform>(true).First(t => t.name == "Dialog").gameObject.activeSelf));
        }

        [Fact]
        public void Notifications_ATimedNotificationClosesAfterItsTimeout()
        {
            var notification = new Notification(NotificationViewType.ZentatiaScreenNotification) { Title = "Tune in?", Body = "Alerts" };
            var completed = false;
            notification.Show(TimeSpan.FromSeconds(1), () => completed = true).Subscribe();
            var root = GameObject.Find("ZentatiaScreenNotification").GetComponentsInChildren<Transform>(true).First(t => t.name == "Dialog").gameObject;
            Assert.True(Until(() => root.activeSelf));
            Assert.Equal("Tune in?", DialogTitle("ZentatiaScreenNotification").text);
            Assert.False(completed);
            Assert.True(Until(() => completed && !root.activeSelf));
        }

        [Fact]
        public void Deeplinks_AGameLinkOpensItsContentAndIsTracked()
        {
            Assert.NotNull(SceneNavigation.Instance);
            Assert.NotNull(BranchManager.Instance);
            DeeplinksArgs received = null;
            EventManager.AddListener<DeeplinksEvent>(Events.DEEPLINK_RECEIVED, (s, e) => received = e.DeeplinksArgs);
            // A once-listener beside the regular ones hears the first link only.
            DeeplinksArgs heardOnce = null;
            EventManager.AddListenerOnce<DeeplinksEvent>(Events.DEEPLINK_RECEIVED, (s, e) => heardOnce = e.DeeplinksArgs);

            var link = new BranchUniversalObject();
            link.metadata.AddCustomMetadata("link_type", "game");
            link.metadata.AddCustomMetadata("game_id", "G1");
            link.metadata.AddCustomMetadata("~channel", "push");
            Branch.OpenLink(link, new BranchLinkProperties());

            Assert.NotNull(received);
            Assert.Equal("game", received.type);
            Assert.Equal("G1", received.gameId);
            Assert.Equal("push", received.channel);
            Assert.Same(received, heardOnce);
            Assert.Equal("Deeplink", GameAnalytics.GameEnteredContext);
            Assert.True(Until(() => AmazonEvents().Any(e => e.EventType == "DeeplinksReceived")));

            // A link without a type is no deeplink: nothing is raised.
            received = null;
            var plain = new BranchUniversalObject();
            plain.metadata.AddCustomMetadata("game_id", "G2");
            Branch.OpenLink(plain, new BranchLinkProperties());
            Assert.Null(received);
            Branch.OpenLink(link, new BranchLinkProperties());
            Assert.NotSame(received, heardOnce);
        }

        internal static IEnumerable<CustomEvent> AmazonEvents()
        {
            var config = TaldeVik.Configuration.ConfigurationManager.BuildConfiguration;
            return new[] { config.AmazonAnalyticsDevAppId, config.AmazonAnalyticsProdAppId }
                .SelectMany(id => MobileAnalyticsManager.GetOrCreateInstance(id, null, null).RecordedEvents);
        }

        [Fact]
        public void Analytics_EventsReachTheSinksAndTheMainConsoleIsTimed()
        {
            var analytics = Project.Resolve<IAnalyticsManager>();
            analytics.LogEvent(new AnalyticsEvent("TestEvent"));
            Assert.True(Until(() => AmazonEvents().Any(e => e.EventType == "TestEvent")));

            // The main console's tracker times the table menu from activation to deactivation.
            var store = Project.Resolve<global::Redux.Store>();
            var table = Scene.Resolve<TaldeVik.States.TableMenuUIState>();
            store.Dispatch(new TaldeVik.States.TableMenuUIActions.SetIsTableActive(true), table);
            store.Dispatch(new TaldeVik.States.TableMenuUIActions.SetIsTableActive(false), table);
            Assert.True(Until(() => AmazonEvents().Any(e => e.EventType == "MainConsoleDeactivated" && e.Metrics.ContainsKey("TimeSpent"))));
            Assert.Contains(AmazonEvents(), e => e.EventType == "MainConsoleActivated");

            // Entering a second game exits the first, then enters the second; a POV is logged under its own game.
            GameAnalytics.GameExitedContext = GameAnalytics.GameEnteredContext = "MainMenu";
            Open("stadium-1");
            Assert.True(Until(() => AmazonEvents().Any(e => e.EventType == "PovEntered" && e.Attributes["PovID"] == "s1-cam1")));
            Assert.Equal("stadium-1", AmazonEvents().First(e => e.EventType == "PovEntered" && e.Attributes["PovID"] == "s1-cam1").Attributes["GameID"]);
            GameAnalytics.GameExitedContext = GameAnalytics.GameEnteredContext = "MainMenu";
            Open("rsn-ch1");
            Assert.True(Until(() => AmazonEvents().Any(e => e.EventType == "PovEntered" && e.Attributes["PovID"] == "rsn-ch1")));
            var games = AmazonEvents().Where(e => e.EventType.StartsWith("Game")).Select(e => e.EventType == "GameExited" ? "GameExited " + e.Attributes["GameID"] : e.EventType).ToList();
            Assert.Equal(new[] { "GameEntered", "GameExited stadium-1", "GameEntered" }, games.Skip(games.Count - 3));
            // Outside any social room.
            Assert.Equal("None", AmazonEvents().Last(e => e.EventType == "GameExited").Attributes["RoomType"]);
        }

        [Fact]
        public void Analytics_APovSwitchedWithinAGameIsExitedUnderThatGame()
        {
            Open("stadium-1");
            Assert.True(Until(() => UnityEngine.Object.FindObjectsOfType<AnglesTabPOV>().Length == 2));
            var pins = UnityEngine.Object.FindObjectsOfType<AnglesTabPOV>().ToDictionary(p => p.ID);
            Func<string[]> exits = () => AmazonEvents().Where(e => e.EventType == "PovExited" && e.Attributes["GameID"] != "DEFAULT")
                .Select(e => e.Attributes["GameID"] + " " + e.Attributes["PovID"]).ToArray();

            pins["s1-cam2"].button.onClick.Invoke();
            pins["s1-cam1"].button.onClick.Invoke();

            Assert.True(Until(() => exits().Length == 2));
            Assert.Equal(new[] { "stadium-1 s1-cam1", "stadium-1 s1-cam2" }, exits());
        }
    }
}

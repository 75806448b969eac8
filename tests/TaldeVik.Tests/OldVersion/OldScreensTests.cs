using System;
using System.IO;
using System.Linq;
using System.Reflection;
using TaldeVik.Backend;
using TaldeVik.Configuration;
using TaldeVik.Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace TaldeVik.Tests.OldVersion
{
    /// <summary>
    /// The older version from a chosen first scene: the Host's ProjectContext and scene table with the
    /// backend stand-in serving its data files. The static state the old singletons, NetworkUtils,
    /// PUN's switches and the asset bundle manager keep between runs starts afresh, as in a new process.
    /// </summary>
    public abstract class OldVersionTest : EngineTest
    {
        const BindingFlags Statics = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static;
        static readonly FieldInfo configurationField = typeof(ConfigurationManager).GetField("_buildConfiguration", Statics);

        protected readonly BackendServer Backend = new BackendServer();

        protected OldVersionTest(string firstScene, bool multiplayer = false)
        {
            configurationField.SetValue(null, null);
            typeof(NetworkUtils).GetField("_inRoom", Statics).SetValue(null, false);
            typeof(NetworkUtils).GetProperty("connected", Statics).SetValue(null, false);
            NetworkUtils.offlineMode = true;
            PhotonNetwork.offlineMode = false;
            PhotonNetwork.isMessageQueueRunning = true;
            VRButton.IsMagicWindow = false;
            // A sign-in a lobby asked for in an earlier run would otherwise still be waited on.
            typeof(AuthManager).GetField("OnAuthComplete", Statics).SetValue(null, null);
            var queue = new CoroutineQueue("AssetBundleManagerCoroutiner");
            queue.StartLoop();
            typeof(AssetBundleManager).GetField("queue", Statics).SetValue(null, queue);
            ((System.Collections.IDictionary)typeof(AssetBundleManager).GetField("dictAssetBundleRefs", Statics).GetValue(null)).Clear();

            Backend.Start(BackendServer.DefaultPrefix, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data"));
            PlayerPrefs.SetString("CONFIGURATION_HAS_BEEN_SETUP", "true");
            SceneTable.Register();
            SceneTable.BuildProjectContext();
            ConfigurationManager.BuildConfiguration.Multiplayer = multiplayer;
            SceneManager.LoadScene(firstScene);
            EngineLoop.Step();
        }

        public override void Dispose()
        {
            base.Dispose();
            Backend.Dispose();
            configurationField.SetValue(null, null);
        }

        protected static string ActiveScene
        {
            get { return SceneManager.GetActiveScene().name; }
        }

        /// <summary>Replaces a backend document (the stand-in keeps a POSTed body under its path).</summary>
        protected static void Post(string path, string json)
        {
            using (var client = new System.Net.WebClient())
            {
                client.Headers[System.Net.HttpRequestHeader.ContentType] = "application/json";
                client.UploadData(BackendServer.DefaultPrefix + path, "POST", System.Text.Encoding.UTF8.GetBytes(json));
            }
        }

        /// <summary>Steps frames until the condition holds, for at most ten seconds and 600 frames (HTTP answers come in on later frames).</summary>
        protected static bool Until(Func<bool> condition)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            for (var frames = 0; !condition(); frames++)
            {
                if (clock.ElapsedMilliseconds > 10000 && frames > 600) return false;
                EngineLoop.Step();
                System.Threading.Thread.Sleep(1);
            }
            return true;
        }

        /// <summary>Waits for the lobby's game cards and the device sign-in's first check.</summary>
        protected static void LobbyReady()
        {
            Assert.True(Until(() => FindObjectsOfType<GameCardViewBasic>().Count(c => Item(c) != null) == 2 && AuthManager.Instance.AuthInitialised()));
        }

        /// <summary>Clicks the play button of the card showing the given home team.</summary>
        protected static void ClickCard(string homeTeamName)
        {
            var card = FindObjectsOfType<GameCardViewBasic>().First(c => Item(c)?.mainMenuGameCard.homeTeamName == homeTeamName);
            card.GetComponent<VRButton>().InvokeOnClick();
        }

        static DataSourceItem Item(GameCardViewBasic card)
        {
            return (DataSourceItem)typeof(GameCardViewBasic).GetField("_dataSourceItem", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(card);
        }

        static T[] FindObjectsOfType<T>() where T : UnityEngine.Object
        {
            return UnityEngine.Object.FindObjectsOfType<T>();
        }

        protected static T Field<T>(object target, string name)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (field != null) return (T)field.GetValue(target);
            }
            throw new ArgumentException(name);
        }
    }

    /// <summary>The older start screens: the play button of "Login" and the VR / magic window choice of "ModeSelect".</summary>
    public class ModeSelectScreenTests : OldVersionTest
    {
        public ModeSelectScreenTests() : base(SceneTable.LoginScene)
        {
        }

        [Theory]
        [InlineData("VR", true)]
        [InlineData("MagicWindow", false)]
        public void PlayOpensTheModeChoiceAndTheChosenModeOpensTheLobbyAfterTheCountdown(string button, bool vr)
        {
            Assert.Equal(ScreenOrientation.Portrait, UnityEngine.Screen.orientation);
            UnityEngine.Object.FindObjectOfType<CardboardLogin>().GetComponentInChildren<UnityEngine.UI.Button>().onClick.Invoke();
            Assert.True(Until(() => ActiveScene == SceneTable.ModeSelectScene));
            Assert.Equal(ScreenOrientation.LandscapeLeft, UnityEngine.Screen.orientation);

            // A phone: the choice is shown, the countdown hidden.
            var selector = UnityEngine.Object.FindObjectOfType<CardboardModeSelector>();
            var choice = Field<GameObject>(selector, "selectExperienceUI");
            Assert.True(choice.activeSelf);
            Assert.False(Field<GameObject>(selector, "countDownUI").activeSelf);

            choice.transform.Find(button).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            EngineLoop.Run(1.5f);
            Assert.True(Field<GameObject>(selector, "countDownUI").activeSelf);
            Assert.Equal(vr, Field<GameObject>(selector, "vrIcon").activeSelf);
            Assert.Equal(!vr, Field<GameObject>(selector, "phoneIcon").activeSelf);
            Assert.Equal("2", Field<UnityEngine.UI.Text>(selector, "countDownText").text);
            Assert.Equal(SceneTable.ModeSelectScene, ActiveScene);

            // At the end of the countdown the lobby opens in the chosen mode.
            Assert.True(Until(() => ActiveScene == "MainMenu"));
            EngineLoop.Step();
            Assert.Equal(vr, GvrViewer.Instance.VRModeEnabled);
            Assert.Equal(!vr, VRButton.IsMagicWindow);
            Assert.Equal(vr, Field<GameObject>(selector, "vrOffButton").activeSelf);
            Assert.Equal(!vr, Field<GameObject>(selector, "vrOnButton").activeSelf);
        }

        [Fact]
        public void ATabletSkipsTheChoice()
        {
            // A diagonal over 6.5 inches: the lobby opens at once, in magic window mode.
            UnityEngine.Screen.dpi = 200f;
            UnityEngine.Object.FindObjectOfType<CardboardLogin>().GetComponentInChildren<UnityEngine.UI.Button>().onClick.Invoke();
            Assert.True(Until(() => ActiveScene == "MainMenu"));
            EngineLoop.Step();
            Assert.False(GvrViewer.Instance.VRModeEnabled);
            Assert.True(VRButton.IsMagicWindow);
        }
    }

    /// <summary>The older sign-in dialog (AuthenticationDialog over AuthManager) in the lobby, against the backend stand-in.</summary>
    public class SignInDialogTests : OldVersionTest
    {
        public SignInDialogTests() : base("MainMenu")
        {
        }

        static T Element<T>(string name)
        {
            return Field<T>(Field<object>(AuthenticationDialog.Instance, "dialogElements"), name);
        }

        [Fact]
        public void AGameThatAsksForSignInOpensTheProviderPageAndOnReturnTheDeviceIsSignedIn()
        {
            LobbyReady();
            ClickCard("Player One");

            // The sign-in explanation with its yes and no buttons (magic window: the phone's picture).
            Assert.True(Until(() => Element<VRButton>("yesButton").gameObject.activeSelf));
            Assert.Equal(AuthManager.SignInMessage, Element<UnityEngine.UI.Text>("bodyImageText").text);
            Assert.True(Element<GameObject>("keyIcon").activeSelf);
            Assert.True(Element<UnityEngine.UI.Image>("phoneImage").gameObject.activeSelf);

            // Yes opens the provider's sign-in page; the user signs in there and comes back to the app.
            Element<VRButton>("yesButton").InvokeOnClick();
            Assert.Contains(AndroidJavaObject.Made, o => o.ClassName == "com.taldevikvr.launchbrowserplugin.LaunchBrowserClass");
            var token = Backend.AuthorizeDevice("tvprovider", SystemInfo.deviceUniqueIdentifier);
            EngineLoop.Pause(false);

            Assert.True(Until(() => AuthManager.Instance.IsAuthorized()));
            Assert.True(Element<GameObject>("congratulations").activeSelf);
            Assert.Equal(token, AuthManager.Instance.GetAuthToken());
            Assert.Equal("MainMenu", ActiveScene);
        }

        [Fact]
        public void NoClosesTheDialogAndANewerSignInVersionEndsTheSession()
        {
            LobbyReady();
            ClickCard("Player One");
            Assert.True(Until(() => Element<VRButton>("noButton").gameObject.activeSelf));
            Element<VRButton>("noButton").InvokeOnClick();
            EngineLoop.Pause(false);
            EngineLoop.Run(2f);
            Assert.False(AuthManager.Instance.IsAuthorized());
            Assert.False(Element<GameObject>("congratulations").activeSelf);

            // Signed in, then the backend asks for a newer sign-in: the session ends with a notice.
            Backend.AuthorizeDevice("tvprovider", SystemInfo.deviceUniqueIdentifier);
            EngineLoop.Pause(false);
            Assert.True(Until(() => AuthManager.Instance.IsAuthorized()));
            var menu = System.IO.File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "api", "v2", "main_menus", "taldevik-vr.json"))
                .Replace("{server}", BackendServer.DefaultPrefix.TrimEnd('/')).Replace("\"minAuthVersion\": 0", "\"minAuthVersion\": 1");
            using (var client = new System.Net.WebClient())
            {
                client.Headers[System.Net.HttpRequestHeader.ContentType] = "application/json";
                client.UploadData(BackendServer.DefaultPrefix + "api/v2/main_menus/taldevik-vr", "POST", System.Text.Encoding.UTF8.GetBytes(menu));
            }
            EngineLoop.Run(61f);
            Assert.True(Until(() => !AuthManager.Instance.IsAuthorized()));
            Assert.Equal(AuthManager.NeedToSignInAgain, Element<UnityEngine.UI.Text>("mainText").text);
            Assert.Equal(AuthManager.TokenNotFound, AuthManager.Instance.GetAuthToken());
        }
    }
}

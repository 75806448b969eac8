using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TaldeVik.Configuration;
using TaldeVik.Discovery;
using TaldeVik.Host;
using TaldeVik.Keyboard;
using TaldeVik.Services.VrInput;
using TaldeVik.Sso;
using TaldeVik.Tests.MainScene;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zenject;

namespace TaldeVik.Tests.WebViews
{
    /// <summary>The web views as the program binds them (WebViewInstaller's factory behind WebViewProvider), on pages
    /// the backend stand-in serves: webview/page.html has a form (field "email", sent to taldevik-webview://submitted),
    /// a link into the app's scheme (taldevik-webview://done?result=ok) and a link to webview/next.html.</summary>
    public class WebViewTests : HomeTest
    {
        const string Scheme = "taldevik-webview";

        readonly List<Uri> messages = new List<Uri>();
        readonly List<Uri> finished = new List<Uri>();
        bool messagesCompleted;

        string PageUrl
        {
            get { return Backend.Prefix + "webview/page.html"; }
        }

        IWebView Open(WebViewActivity activity)
        {
            var view = Scene.Resolve<WebViewProvider>().GetOrCreateWebView(activity);
            view.OnMessageReceieved().Subscribe(messages.Add, () => messagesCompleted = true);
            view.OnPageFinished().Subscribe(finished.Add);
            view.OpenUrl(PageUrl);
            view.AddScheme(Scheme);
            Assert.True(Until(() => finished.Count == 1));
            return view;
        }

        /// <summary>The settings name a VR headset (each test reads them afresh), so the factory makes the VR web view.</summary>
        static void UseVrHeadset()
        {
            ConfigurationManager.BuildConfiguration.Hmd = HeadsetType.Daydream;
        }

        /// <summary>The headset build: the app starts again as the Host starts it, with the settings naming the Gear VR ("Hmd": "OVR").</summary>
        static void StartInTheHeadset()
        {
            EngineLoop.Reset();
            EngineLoop.Scenes.Clear();
            // The settings are read afresh once the prefabs their installers name are there.
            SceneTable.Register();
            typeof(ConfigurationManager).GetField("_buildConfiguration", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            ConfigurationManager.BuildConfiguration.Hmd = HeadsetType.OVR;
            StartAsReturningUser();
        }

        /// <summary>Clicks a key (or the shift or symbols toggle) of the keyboard's shown keys.</summary>
        static void Press(string key)
        {
            var shown = UnityEngine.Object.FindObjectsOfType<Selectable>().Single(b => b.name == key && b.GetComponentInParent<VRKeyboardWebView>() != null);
            if (shown is Toggle) ((Toggle)shown).OnPointerClick(null);
            else ((Button)shown).onClick.Invoke();
            EngineLoop.Step();
        }

        [Fact]
        public void AWebViewOpensAPageSendsTheAppSchemeLinkAsAMessageAndCloses()
        {
            var provider = Scene.Resolve<WebViewProvider>();
            var view = Open(WebViewActivity.FacebookLogin);
            Assert.IsType<UniWebViewController>(view);
            Assert.Equal(PageUrl, finished[0].AbsoluteUri);
            Assert.True(view.IsActive.Value);

            // The user clicks the page's link into the app's scheme: a message, not a load.
            var page = UnityEngine.Object.FindObjectOfType<UniWebView>();
            page.Navigate(page.Links.First(link => link.StartsWith(Scheme)));
            Assert.True(Until(() => messages.Count == 1));
            Assert.Equal("done", messages[0].Host);
            Assert.Equal("?result=ok", messages[0].Query);
            Assert.Single(finished);

            provider.CloseCurrentWebView();
            Assert.False(view.IsActive.Value);
            Assert.True(messagesCompleted);
            Assert.Null(provider.CurrentWebView.Value);
            Assert.Equal(WebViewActivity.None, provider.CurrentActivity);
            EngineLoop.Run(0.5f);
            Assert.Null(UnityEngine.Object.FindObjectOfType<UniWebViewController>());
        }

        [Fact]
        public void TheHeadsetBuildOpensTheSignInInTheVrWebViewWhoseKeyboardTypesIntoTheFocusedField()
        {
            StartInTheHeadset();
            Assert.IsType<GearVr>(ProjectContext.Instance.Container.Resolve<IVrHeadset>());

            // A content that needs sign-in opens the TV provider's page in the VR web view.
            using (var sso = new SsoServer())
            {
                sso.Start(SsoServer.DefaultPrefix);
                Assert.True(Until(() => Titles<SpotlightView>().Contains("Hockey Night/")));
                Tile<SpotlightView>("Hockey Night").button.onClick.Invoke();
                Assert.IsType<VrWebViewController>(Scene.Resolve<WebViewProvider>().CurrentWebView.Value);
                Assert.True(Until(() => CinemaFramework.Instance.Links.Any(link => link.Contains("/activate?regcode="))));
            }
            var view = Open(WebViewActivity.FacebookLogin);
            Assert.IsType<VrWebViewController>(view);
            // The closed sign-in view is destroyed 3 s after it closes.
            EngineLoop.Run(3);

            // The user points into the page's field: the page's keyboard opens, and the keys type into the field;
            // shift shows the capitals, the symbols toggle the digits and signs.
            CinemaFramework.Instance.Focus("email");
            foreach (var key in new[] { "Shift", "A", "Shift", "b", "SymbolsToggle", "@", "1", "2", "Backspace" }) Press(key);
            Assert.Equal("Ab@1", CinemaFramework.Instance.Fields["email"]);
            Press("Enter");
            Assert.Null(CinemaFramework.Instance.FocusedField);

            // The form is sent to the app's scheme.
            CinemaFramework.Instance.Submit();
            Assert.True(Until(() => messages.Count == 1));
            Assert.Equal("submitted", messages[0].Host);
            Assert.Equal("?email=Ab%401", messages[0].Query);

            UnityEngine.Object.FindObjectsOfType<Button>().First(b => b.name == "Close").onClick.Invoke();
            Assert.False(view.IsActive.Value);
            Assert.True(messagesCompleted);
            Assert.Equal("about:blank", CinemaFramework.Instance.CurrentUrl);
        }

        [Fact]
        public void OnlyTheAddedSchemeBecomesAMessageAndAnotherViewClosesTheFirst()
        {
            var first = Open(WebViewActivity.FacebookLogin);
            var page = UnityEngine.Object.FindObjectOfType<UniWebView>();

            // A link to another page loads it; an app-scheme URL that was never added is no message either.
            page.Navigate("next.html");
            Assert.True(Until(() => finished.Count == 2));
            Assert.Equal(Backend.Prefix + "webview/next.html", finished[1].AbsoluteUri);
            page.Navigate("other-app://done");
            EngineLoop.Step();
            Assert.Empty(messages);

            // Opening a view for another activity closes the first one.
            var provider = Scene.Resolve<WebViewProvider>();
            var second = provider.GetOrCreateWebView(WebViewActivity.CableAuthentication);
            Assert.NotSame(first, second);
            Assert.False(first.IsActive.Value);
            Assert.True(messagesCompleted);
            Assert.Equal(WebViewActivity.CableAuthentication, provider.CurrentActivity);
            Assert.Same(second, provider.CurrentWebView.Value);
        }

        [Fact]
        public void TheKeyboardKeepsThirtyCharactersBackspaceStopsAtEmptyAndEnterStartsAgain()
        {
            UseVrHeadset();
            Open(WebViewActivity.FacebookLogin);
            EngineLoop.Step();
            var keyPressed = Scene.Resolve<KeyPressedSignal>();
            var cinema = CinemaFramework.Instance;

            cinema.Focus("email");
            keyPressed.Fire(new string('k', 35));
            Assert.Equal(new string('k', 30), cinema.KeyboardText);

            for (int i = 0; i < 31; i++) Press("Backspace");
            Assert.Equal("", cinema.KeyboardText);

            // Enter closes the keyboard and forgets the text: typing on starts a new text.
            Press("a");
            Press("Enter");
            Press("b");
            Assert.Equal("b", cinema.KeyboardText);
        }

        [Fact]
        public void OpeningAPageClearsTheCookiesButInAReleaseBuildOnlyWhenAsked()
        {
            var cookiePage = Backend.Prefix + "webview/";
            WebBrowser.WebPageSession.SetCookie(cookiePage, "access_token", "t1");
            Open(WebViewActivity.CableAuthentication);
            Assert.Equal("", UniWebView.GetCookie(cookiePage, "access_token"));

            ConfigurationManager.BuildConfiguration.ReleaseBuild = true;
            WebBrowser.WebPageSession.SetCookie(cookiePage, "access_token", "t2");
            Scene.Resolve<WebViewProvider>().GetOrCreateWebView(WebViewActivity.CableAuthentication).OpenUrl(PageUrl);
            Assert.Equal("t2", UniWebView.GetCookie(cookiePage, "access_token"));
            Scene.Resolve<WebViewProvider>().GetOrCreateWebView(WebViewActivity.CableAuthentication).OpenUrl(PageUrl, true);
            Assert.Equal("", UniWebView.GetCookie(cookiePage, "access_token"));
        }
    }
}

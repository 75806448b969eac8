using System.Linq;
using System.Reflection;
using MiriTro.Fox;
using TaldeVik.Discovery;
using TaldeVik.Configuration;
using TaldeVik.Host;
using TaldeVik.Security;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zenject;

namespace TaldeVik.Tests.MainScene
{
    /// <summary>The sign-in gate before a content that needs it (ContentLoaderAuthenticationProxy, bound for the tiles).</summary>
    public class SignInGateTests : HomeTest
    {
        static void SessionAnswers()
        {
            var service = (FoxAuthorizationService)Scene.Resolve<IFoxAuthorizationService>();
            var authorized = (ReactiveProperty<bool>)typeof(FoxAuthorizationService).GetField("isAuthorized", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(service);
            authorized.Value = true;
        }

        [Fact]
        public void AfterSigningInAtTheGateTheTvContentLoads()
        {
            Assert.True(Until(() => Titles<SpotlightView>().Contains("Hockey Night/")));

            Tile<SpotlightView>("Hockey Night").button.onClick.Invoke();
            var webViews = Scene.Resolve<WebViewProvider>();
            Assert.Equal(WebViewActivity.CableAuthentication, webViews.CurrentActivity);
            EngineLoop.Run(1);
            Assert.NotEqual("rsn-ch1", CurrentId);

            // The user signs in with the TV provider; its session answers (there is no session server here).
            SessionAnswers();

            // The programming is fetched again (the home re-renders its tiles) and the content is loaded.
            Assert.True(Until(() => CurrentId == "rsn-ch1"));
        }

        [Fact]
        public void ABuildNamingAnotherProviderReachesTheHomeAndItsGatedTileOpensThatProvidersPage()
        {
            // The settings name NortaNor's installer in Fox's place; the app starts again as the Host starts it.
            EngineLoop.Reset();
            EngineLoop.Scenes.Clear();
            SceneTable.Register();
            typeof(ConfigurationManager).GetField("_buildConfiguration", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            var installers = ConfigurationManager.BuildConfiguration.ProjectContextInstallers;
            installers[System.Array.FindIndex(installers, i => i is FoxAuthInstaller)] = Resources.Load<ScriptableObjectInstaller>("Installers/NortaNorSSOInstaller");
            Warnings.Clear();
            StartAsReturningUser();

            Assert.True(Until(() => Titles<SpotlightView>().Contains("Hockey Night/")));
            Assert.DoesNotContain(Warnings, w => w.Contains("Exception"));
            Tile<SpotlightView>("Hockey Night").button.onClick.Invoke();

            Assert.True(Until(() => Object.FindObjectsOfType<UniWebView>().Any(v => v.Url != null && v.Url.EndsWith("dtv_login.html"))));
            Assert.NotEqual("rsn-ch1", CurrentId);
        }
    
        [Fact]
        public void TheAuthViewStartsTheSignInKeepsItsPromptUntilAuthorizedAndTheAcceptButtonStartsOver()
        {
            var dialog = GameObject.Find("CableAuthDialog").transform.Find("Dialog").gameObject;
            var webViews = Scene.Resolve<WebViewProvider>();
            var authorization = Scene.Resolve<IFoxAuthorizationService>();

            Scene.Resolve<IAuthViewController>().StartAuth(authorization);
            Assert.True(Until(() => dialog.activeSelf));
            Assert.Equal(WebViewActivity.CableAuthentication, webViews.CurrentActivity);

            // The user closes the provider's page, then accepts the prompt: the page opens again.
            var first = webViews.CurrentWebView.Value;
            first.Close();
            dialog.GetComponentsInChildren<Button>().First(b => b.name == "Accept").onClick.Invoke();
            Assert.NotSame(first, webViews.CurrentWebView.Value);
            Assert.True(webViews.CurrentWebView.Value.IsActive.Value);

            // The provider's page keeps its token in a cookie and sends the browser back into the app's scheme.
            WebBrowser.WebPageSession.SetCookie("https://www.streamportal.example/", "access_token", "token-1");
            Object.FindObjectsOfType<UniWebView>().Last().Navigate("taldevik-taldevik-vr-cardboard://com.taldevik.connected");
            Assert.True(authorization.AuthenticationService.IsAuthenticated.Value);
            Assert.Equal("token-1", authorization.AuthenticationService.Credentials.Value);

            SessionAnswers();
            Assert.True(Until(() => !dialog.activeSelf));
        }
    }
}

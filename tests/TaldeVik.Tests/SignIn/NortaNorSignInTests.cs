using System.Collections.Generic;
using System.Linq;
using MiriTro.NortaNor;
using TaldeVik.Deeplinking;
using TaldeVik.Security;
using UniRx;
using UnityEngine;
using Xunit;

namespace TaldeVik.Tests.SignIn
{
    /// <summary>NortaNor: the app's login form in a web view, the password grant and account status, the stored refresh token, the deep link.</summary>
    public class NortaNorSignInTests : SignInTest
    {
        static void SubmitLoginForm(string password)
        {
            // The login page (the app's own form, a streaming asset) sends what the user typed in the app's scheme.
            var view = Object.FindObjectsOfType<UniWebView>().Last();
            Assert.True(Until(() => view.Fields.ContainsKey("password")));
            view.SetField("username", " alice ");
            view.SetField("password", password);
            view.Submit();
        }

        [Fact]
        public void TheLoginFormSignsInAndTheNextStartSignsInWithTheStoredRefreshToken()
        {
            var authentication = Boot("NortaNorSSOInstaller").Resolve<IAuthenticationService>();
            Assert.IsType<NortaNorAuthentication>(authentication);
            Assert.False(authentication.IsAuthenticated.Value);

            Sso.Subscribed = true;
            authentication.Authenticate();
            SubmitLoginForm("open-sesame");
            Assert.True(Until(() => authentication.IsAuthenticated.Value));
            var firstToken = authentication.Credentials.Value;
            Assert.False(string.IsNullOrEmpty(firstToken));
            Assert.Equal("alice", PlayerPrefs.GetString("dtv_username"));
            Assert.Equal("AR", PlayerPrefs.GetString("dtv_country"));
            var firstRefresh = PlayerPrefs.GetString("dtv_refreshToken");

            authentication = Restart("NortaNorSSOInstaller").Resolve<IAuthenticationService>();
            Assert.True(Until(() => authentication.IsAuthenticated.Value));
            Assert.NotEqual(firstToken, authentication.Credentials.Value);
            Assert.NotEqual(firstRefresh, PlayerPrefs.GetString("dtv_refreshToken"));

            authentication.ClearAuthentication();
            Assert.False(authentication.IsAuthenticated.Value);
            Assert.Null(authentication.Credentials.Value);
            Assert.False(PlayerPrefs.HasKey("dtv_refreshToken"));
        }

        [Fact]
        public void ADeepLinkFromTheProvidersAppSignsInWhileAnExpiredOneDoesNot()
        {
            var authentication = Boot("NortaNorSSOInstaller").Resolve<IAuthenticationService>();
            var expired = Sso.SignInElsewhere("alice");
            Sso.ExpireAll();
            var fresh = Sso.SignInElsewhere("alice");

            Raise(expired);
            EngineLoop.Run(1);
            Assert.True(Until(() => Sso.Log.Count(l => l.StartsWith("POST /sso/validatetoken")) == 1));
            EngineLoop.Run(0.5f);
            Assert.False(authentication.IsAuthenticated.Value);

            Raise(fresh);
            Assert.True(Until(() => authentication.IsAuthenticated.Value));
            Assert.Equal(fresh.Key, authentication.Credentials.Value);
            Assert.Equal(fresh.Value, PlayerPrefs.GetString("dtv_refreshToken"));
        }

        static void Raise(KeyValuePair<string, string> tokens)
        {
            var args = ScriptableObject.CreateInstance<DeeplinksArgs>();
            args.type = DeeplinksArgs.GAME_TYPE;
            args.dtvDeeplink = new NortaNorDeeplink { access_token = tokens.Key, refresh_token = tokens.Value, expires_at = "3600", username = "alice", countryCode = "AR" };
            EventManager.Raise(Events.DEEPLINK_RECEIVED, null, new DeeplinksEvent(args));
        }

        [Fact]
        public void AWrongPasswordOrAnAccountWithoutSubscriptionIsRefusedAndARevokedRefreshTokenIsDropped()
        {
            var authentication = Boot("NortaNorSSOInstaller").Resolve<IAuthenticationService>();
            var failures = new List<AuthenticationFailed>();
            authentication.OnAuthenticationFailed.Subscribe(failures.Add);

            authentication.Authenticate();
            SubmitLoginForm("wrong");
            Assert.True(Until(() => failures.Count == 1));
            Assert.Equal("Unauthorized", failures[0].ErrorCode);
            Assert.False(authentication.IsAuthenticated.Value);
            Assert.False(PlayerPrefs.HasKey("dtv_refreshToken"));
            // The refused password is posted once, not again.
            Assert.Single(Sso.Log, l => l.StartsWith("POST ") && l.EndsWith(" 401"));

            // The account status is not the active 100 without a subscription.
            authentication.Authenticate();
            SubmitLoginForm("open-sesame");
            Assert.True(Until(() => Sso.Log.Any(l => l.StartsWith("GET /DTVLAAccount/1.2/accountstatus 200"))));
            EngineLoop.Run(0.5f);
            Assert.False(authentication.IsAuthenticated.Value);

            Sso.Subscribed = true;
            authentication.Authenticate();
            SubmitLoginForm("open-sesame");
            Assert.True(Until(() => authentication.IsAuthenticated.Value));

            Sso.RevokeRefreshTokens();
            authentication = Restart("NortaNorSSOInstaller").Resolve<IAuthenticationService>();
            Assert.True(Until(() => !PlayerPrefs.HasKey("dtv_refreshToken")));
            Assert.False(authentication.IsAuthenticated.Value);
        }
    }
}

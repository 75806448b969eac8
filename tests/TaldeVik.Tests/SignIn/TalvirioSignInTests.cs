using System.Collections.Generic;
using MiriTro.Talvirio;
using TaldeVik.Security;
using UniRx;
using UnityEngine;
using Xunit;

namespace TaldeVik.Tests.SignIn
{
    /// <summary>Talvirio: the provider's login page gives an SSO ticket, checked and kept alive by the heartbeat; the entitlement authorizes.</summary>
    public class TalvirioSignInTests : SignInTest
    {
        const string LoginPage = "http://127.0.0.1:5081/sso/login";

        IAuthenticationService authentication;
        IAkamaiAuthorizationService authorization;
        readonly List<AuthenticationFailed> failures = new List<AuthenticationFailed>();

        void Start(Zenject.DiContainer container = null)
        {
            container = container ?? Boot("TalvirioSSOInstaller");
            authentication = container.Resolve<IAuthenticationService>();
            authorization = container.Resolve<IAkamaiAuthorizationService>();
            Assert.IsType<TalvirioAuthentication>(authentication);
            Assert.IsType<TalvirioAuthorization>(authorization);
            authentication.OnAuthenticationFailed.Subscribe(failures.Add);
        }

        void SignIn(string password)
        {
            authentication.Authenticate();
            var view = Page(LoginPage);
            Assert.True(Until(() => !view.IsLoading && view.Fields.ContainsKey("username")));
            view.SetField("username", "alice");
            view.SetField("password", password);
            view.Submit();
        }

        [Fact]
        public void TheLoginPagesTicketSignsInTheEntitlementAuthorizesAndTheNextStartKeepsTheTicket()
        {
            Start();
            SignIn("open-sesame");
            Assert.True(Until(() => authentication.IsAuthenticated.Value));
            Assert.Equal("alice", authentication.Credentials.Value);
            Assert.True(PlayerPrefs.HasKey("TalvirioSSOTicket"));

            // Without a subscription the entitlement lists nothing; with one, its hash is the token.
            authorization.Authorize();
            Assert.True(Until(() => Sso.Log.Contains("POST /api/getentitlement 200")));
            EngineLoop.Run(0.5f);
            Assert.False(authorization.IsAuthorized.Value);
            Sso.Subscribed = true;
            authorization.Authorize();
            Assert.True(Until(() => authorization.IsAuthorized.Value));
            Assert.False(string.IsNullOrEmpty(authorization.AuthorizationToken.Value));

            // The next start checks the stored ticket with the heartbeat.
            Start(Restart("TalvirioSSOInstaller"));
            Assert.True(Until(() => authentication.IsAuthenticated.Value));
            Assert.Equal("alice", authentication.Credentials.Value);

            authentication.ClearAuthentication();
            authorization.ClearAuthorization();
            Assert.False(authentication.IsAuthenticated.Value);
            Assert.False(authorization.IsAuthorized.Value);
            Assert.False(PlayerPrefs.HasKey("TalvirioSSOTicket"));
        }

        [Fact]
        public void AWrongPasswordStaysOnThePageAndAnExpiredTicketEndsTheSessionAtTheNextHeartbeat()
        {
            Start();
            SignIn("wrong");
            var view = Page(LoginPage);
            Assert.True(Until(() => !view.IsLoading && Sso.Log.Exists(l => l.EndsWith("/sso/login/submit 401"))));
            Assert.False(authentication.IsAuthenticated.Value);

            SignIn("open-sesame");
            Assert.True(Until(() => authentication.IsAuthenticated.Value));
            Sso.ExpireAll();
            EngineLoop.Run(301);
            Assert.True(Until(() => failures.Count == 1));
            Assert.False(authentication.IsAuthenticated.Value);
            Assert.Null(authentication.Credentials.Value);
            Assert.False(PlayerPrefs.HasKey("TalvirioSSOTicket"));
        }
    }
}

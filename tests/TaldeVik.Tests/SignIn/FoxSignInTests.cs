using System.Linq;
using MiriTro.Fox;
using TaldeVik.Security;
using UnityEngine;
using Xunit;

namespace TaldeVik.Tests.SignIn
{
    /// <summary>Fox (the build's own installer): the registration page, a code the user activates, the access token cookie, a session, its refresh.</summary>
    public class FoxSignInTests : SignInTest
    {
        const string RegisterPage = "https://www.streamportal.example/register/";

        [Fact]
        public void AnActivatedRegistrationSignsInAndItsSessionIsMadeAndRefreshed()
        {
            var container = Boot();
            var authentication = container.Resolve<IAuthenticationService>();
            var authorization = container.Resolve<IFoxAuthorizationService>();
            Assert.IsType<FoxAuthenticationService>(authentication);
            Sso.Subscribed = true;
            Sso.SessionLifetime = System.TimeSpan.FromMinutes(10) + System.TimeSpan.FromSeconds(3);

            authentication.Authenticate();
            Assert.True(Until(() => Sso.LastCode != null));
            var view = Page(RegisterPage);
            Assert.True(Until(() => view.Links.Exists(link => link.Contains(Sso.LastCode))));

            // The user enters the code on the activation page; the registration page then moves on.
            Assert.True(Sso.Approve(Sso.LastCode));
            view.Navigate(view.Url);
            Assert.True(Until(() => authentication.IsAuthenticated.Value));
            Assert.False(string.IsNullOrEmpty(authentication.Credentials.Value));
            Assert.Equal(authentication.Credentials.Value, PlayerPrefs.GetString("FoxCredentials"));

            // Once signed in, the authorization makes a session; ten minutes before it ends, it is refreshed.
            Assert.True(Until(() => authorization.IsAuthorized.Value));
            var first = authorization.AuthorizationToken.Value;
            Assert.StartsWith("Bearer ", first);
            EngineLoop.Run(4);
            Assert.True(Until(() => authorization.AuthorizationToken.Value != first));
            Assert.StartsWith("Bearer ", authorization.AuthorizationToken.Value);
        }

        [Fact]
        public void AStoredTokenTheProviderRefusesGetsNoSessionAndSigningOutClearsIt()
        {
            PlayerPrefs.SetString("FoxCredentials", "stored-token");
            var container = Boot();
            var authentication = container.Resolve<IAuthenticationService>();
            var authorization = container.Resolve<IFoxAuthorizationService>();
            Assert.True(authentication.IsAuthenticated.Value);
            Assert.Equal("stored-token", authentication.Credentials.Value);

            // The signed-in start asks for a session at once; the provider does not know the token.
            Assert.True(Until(() => Sso.Log.Contains("POST /sessions/registered 401")));
            EngineLoop.Run(0.5f);
            Assert.False(authorization.IsAuthorized.Value);

            authorization.ClearAuthorization();
            authentication.ClearAuthentication();
            Assert.False(authentication.IsAuthenticated.Value);
            Assert.Null(authentication.Credentials.Value);
            Assert.Null(authorization.AuthorizationToken.Value);
            Assert.False(PlayerPrefs.HasKey("FoxCredentials"));
        }
    }
}

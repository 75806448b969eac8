using System.Collections.Generic;
using MiriTro.Telroria;
using TaldeVik.Security;
using UniRx;
using UnityEngine;
using Xunit;

namespace TaldeVik.Tests.SignIn
{
    /// <summary>Telroria: the provider's login page in a web view; its answer comes back as a message in the app's scheme.</summary>
    public class TelroriaSignInTests : SignInTest
    {
        const string LoginPage = "http://sso.telroria.localhost/auth/webview/";

        IAuthenticationService authentication;
        readonly List<AuthenticationFailed> failures = new List<AuthenticationFailed>();

        void SignIn(string password)
        {
            authentication = authentication ?? Boot("TelroriaSSOInstaller").Resolve<IAuthenticationService>();
            Assert.IsType<TelroriaAuthenticationService>(authentication);
            if (failures.Count == 0) authentication.OnAuthenticationFailed.Subscribe(failures.Add);
            authentication.Authenticate();
            var view = Page(LoginPage);
            Assert.True(Until(() => !view.IsLoading && view.Fields.ContainsKey("username")));
            view.SetField("username", "alice");
            view.SetField("password", password);
            view.Submit();
        }

        [Fact]
        public void ASubscribedAccountSignsInWithTheMessageAsCredentials()
        {
            Sso.Subscribed = true;
            SignIn("open-sesame");
            Assert.True(Until(() => authentication.IsAuthenticated.Value));
            var message = JsonUtility.FromJson<Message>(authentication.Credentials.Value);
            Assert.Equal(MessageTypes.fullfilled_authenticated, message.type);
            Assert.Equal("alice", message.identity_token.identity.name_id);
            Assert.True(message.authzTokens[0].authorization);
            Assert.Equal(bool.TrueString, PlayerPrefs.GetString("TELRORIAHasAuthenticated"));
            Assert.Empty(failures);

            authentication.ClearAuthentication();
            Assert.False(authentication.IsAuthenticated.Value);
            Assert.Null(authentication.Credentials.Value);
            Assert.False(PlayerPrefs.HasKey("TELRORIAHasAuthenticated"));
        }

        [Fact]
        public void AWrongPasswordAndAnAccountWithoutSubscriptionAreRefused()
        {
            SignIn("wrong");
            Assert.True(Until(() => failures.Count == 1));
            Assert.Equal("invalid_credentials", failures[0].ErrorCode);

            SignIn("open-sesame");
            Assert.True(Until(() => failures.Count == 2));
            Assert.Equal(MessageTypes.fullfiled_authZNo, failures[1].ErrorCode);
            Assert.False(authentication.IsAuthenticated.Value);
            Assert.False(PlayerPrefs.HasKey("TELRORIAHasAuthenticated"));
        }
    }
}

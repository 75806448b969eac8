using System;
using System.Collections.Generic;
using System.Linq;
using MiriTro.Ellezo;
using TaldeVik.Security;
using UniRx;
using UnityEngine;
using Xunit;

namespace TaldeVik.Tests.SignIn
{
    /// <summary>Ellezo: a registration code shown on the provider's activation page, polled for the authentication token, then the authorization.</summary>
    public class EllezoSignInTests : SignInTest
    {
        const string ActivationPage = "http://127.0.0.1:5081/activate";

        IAuthenticationService authentication;
        readonly List<AuthenticationFailed> failures = new List<AuthenticationFailed>();

        UniWebView StartSignIn()
        {
            authentication = Boot("EllezoAuthInstaller").Resolve<IAuthenticationService>();
            Assert.IsType<EllezoAuthentication>(authentication);
            authentication.OnAuthenticationFailed.Subscribe(failures.Add);
            authentication.Authenticate();
            Assert.True(Until(() => Page(ActivationPage) != null));
            var view = Page(ActivationPage);
            Assert.Equal(ActivationPage + "?regcode=" + Sso.LastCode, view.Url);
            Assert.True(Until(() => !view.IsLoading && view.Links.Count > 0));
            return view;
        }

        static void Click(UniWebView view, string linkStart)
        {
            var link = view.Links.First(l => l.Contains(linkStart));
            view.Navigate(new Uri(new Uri(view.Url), link).AbsoluteUri);
        }

        [Fact]
        public void TheUserActivatesTheCodeOnThePageAndTheSubscribedAccountIsSignedIn()
        {
            Sso.Subscribed = true;
            var view = StartSignIn();

            // The user activates the code on the page, which moves on to the thank-you page.
            Click(view, "/activate/approve");
            Assert.True(Until(() => authentication.IsAuthenticated.Value));
            Assert.Equal(bool.TrueString, PlayerPrefs.GetString("EllezoHasAuthenticated"));
            Assert.Empty(failures);
            Assert.True(Sso.Log.Contains("GET /api/v1/authorize.json 200"));

            authentication.ClearAuthentication();
            Assert.False(authentication.IsAuthenticated.Value);
            Assert.Equal(bool.FalseString, PlayerPrefs.GetString("EllezoHasAuthenticated"));
        }

        [Fact]
        public void WithoutASubscriptionTheSignInFailsWithTheAccessError()
        {
            var view = StartSignIn();
            Click(view, "/activate/approve");

            // The authorization is asked again each second, twenty times.
            Assert.True(Until(() => Sso.Log.Contains("GET /api/v1/authorize.json 403")));
            EngineLoop.Run(21);
            Assert.True(Until(() => failures.Count == 1));
            Assert.Equal("Forbidden", failures[0].ErrorCode);
            Assert.False(authentication.IsAuthenticated.Value);
        }

        [Fact]
        public void AnExpiredCodeEndsTheSignInWithTheExpiredMessage()
        {
            Sso.Subscribed = true;
            var view = StartSignIn();
            Sso.ExpireAll();

            // The user leaves the page for the thank-you page without activating in time.
            view.Navigate("http://127.0.0.1:5081/thanks");
            Assert.True(Until(() => Sso.Log.Contains("GET /api/v1/tokens/authn.json 410")));
            EngineLoop.Run(21);
            Assert.True(Until(() => failures.Count == 1));
            Assert.Equal("Gone", failures[0].ErrorCode);
            Assert.False(authentication.IsAuthenticated.Value);
        }
    }
}

using TaldeVik.Security;
using Xunit;

namespace TaldeVik.Tests.SignIn
{
    /// <summary>The generic build's automatic sign-in (GenericAuthInstaller): no provider, no page.</summary>
    public class GenericSignInTests : SignInTest
    {
        [Fact]
        public void TheAutomaticViewSignsInAndAuthorizesAndSigningOutClearsBoth()
        {
            var container = Boot("GenericAuthInstaller");
            var view = container.Resolve<IAuthViewController>();
            var authorization = container.Resolve<IAkamaiAuthorizationService>();
            Assert.IsType<AutomaticAuthViewController>(view);
            Assert.IsType<StubAuthenticationService>(authorization.AuthenticationService);

            view.StartAuth(authorization);
            Assert.True(authorization.AuthenticationService.IsAuthenticated.Value);
            Assert.Equal("StubCredentials", authorization.AuthenticationService.Credentials.Value);
            Assert.True(authorization.IsAuthorized.Value);
            Assert.Equal("StubAuthorization", authorization.AuthorizationToken.Value);

            authorization.ClearAuthorization();
            Assert.False(authorization.IsAuthorized.Value);
            Assert.Null(authorization.AuthorizationToken.Value);
            view.Dispose();
            authorization.AuthenticationService.ClearAuthentication();
            Assert.False(authorization.AuthenticationService.IsAuthenticated.Value);
            Assert.Null(authorization.AuthenticationService.Credentials.Value);
        }
    }
}

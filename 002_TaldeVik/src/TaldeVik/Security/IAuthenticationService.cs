/*
 * Signs the user in with the app's identity provider; its credentials are what the
 * authorization services and the media player send to the backend.
 */
using System;
using UniRx;

namespace TaldeVik.Security
{
    public interface IAuthenticationService
    {
        IReadOnlyReactiveProperty<string> Credentials { get; }
        IReadOnlyReactiveProperty<bool> IsAuthenticated { get; }
        IObservable<AuthenticationFailed> OnAuthenticationFailed { get; }

        void Authenticate();
        void ClearAuthentication();
    }
}

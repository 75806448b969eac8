/*
 * Signs the user in with the app's identity provider; its credentials are what the
 * authorization services and the media player send to the backend.
 */
using UniRx;

namespace TaldeVik.Security
{
    public interface IAuthenticationService
    {
        IReadOnlyReactiveProperty<string> Credentials { get; }

        void Authenticate();
        void ClearAuthentication();
    }
}

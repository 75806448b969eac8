/*
 * Gets the token that lets the signed-in user play protected video streams.
 */
using UniRx;

namespace TaldeVik.Security
{
    public interface IAuthorizationService
    {
        IAuthenticationService AuthenticationService { get; }
        IReadOnlyReactiveProperty<string> AuthorizationToken { get; }
        IReadOnlyReactiveProperty<bool> IsAuthorized { get; }

        void Authorize();
        void ClearAuthorization();
    }
}

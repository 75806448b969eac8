/*
 * Turns the authentication token into a session token and schedules one refresh before the session
 * expires. Initialize subscribes to IsAuthenticated, so every true value calls Authorize,
 * including a value restored at startup. Authorize does nothing when already authorized; otherwise
 * it creates a session and stores its data, token and authorized flag. ClearAuthorization cancels
 * the pending refresh and resets all state.
 */
using System;
using MiriTro.Fox.FoxAuthAPI;
using TaldeVik.Configuration;
using TaldeVik.Security;
using UniRx;
using Zenject;

namespace MiriTro.Fox
{
    public class FoxAuthorizationService : IFoxAuthorizationService, IDisposable, IInitializable
    {
        private const string DebugTag = "[FoxAuthorizationService]";
        private const string ServerUrl = "https://media-api.streamportal.example/";

        [Inject] private CreateSession createSession;
        [Inject] private RefreshSession refreshSession;
        [Inject] public IAuthenticationService AuthenticationService { get; }

        public IReadOnlyReactiveProperty<string> AuthorizationToken
        {
            get { return token; }
        }

        public IReadOnlyReactiveProperty<bool> IsAuthorized
        {
            get { return isAuthorized; }
        }

        private CreateSession.SessionData currentSession;
        private readonly ReactiveProperty<string> token = new ReactiveProperty<string>();
        private readonly ReactiveProperty<bool> isAuthorized = new ReactiveProperty<bool>();
        private IDisposable expirationDisposable;
        private IDisposable autoAuthorizeDisposable;
        
        public void Initialize()
        {
            autoAuthorizeDisposable = AuthenticationService.IsAuthenticated
                .Where(isAuthenticated => isAuthenticated)
                .Subscribe(_ => Authorize());
        }

        public void Authorize()
        {
            // This guard keeps repeated true values of IsAuthenticated from creating a second
            // session.
            if (!IsAuthorized.Value)
            {
                createSession.MakeRequest(ServerUrl, AuthenticationService.Credentials.Value)
                    .Subscribe(response =>
                    {
                        currentSession = response.SessionData;
                        token.Value = response.Token;
                        isAuthorized.Value = true;
                    
                        // The refresh fires ten minutes before expiry: a session that expires 60
                        // minutes from now gives a 50-minute timer.
                        var refreshTriggerDuration = (currentSession.ExpiresOn - DateTime.Now).Subtract(TimeSpan.FromMinutes(10));
                        // Interval(...).First() emits once after the delay and then completes; the
                        // refresh uses the token current at that moment, and only one refresh is
                        // scheduled per session.
                        expirationDisposable = Observable.Interval(refreshTriggerDuration).First()
                            .SelectMany(_ => refreshSession.MakeRequest(ServerUrl, AuthorizationToken.Value, currentSession))
                            .Subscribe(token =>
                            {
                                this.token.Value = token;
                                isAuthorized.Value = true;
                            });
                    });
            }
        }

        public void ClearAuthorization()
        {
            expirationDisposable?.Dispose();
            expirationDisposable = null;
            token.Value = null;
            isAuthorized.Value = false;
            currentSession = null;
        }

        public void Dispose()
        {
            expirationDisposable?.Dispose();
            token.Dispose();
            isAuthorized.Dispose();
            autoAuthorizeDisposable.Dispose();
        }
    }
}

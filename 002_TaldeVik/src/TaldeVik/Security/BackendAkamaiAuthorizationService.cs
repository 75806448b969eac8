/*
 * Exchanges the access token from the authentication service for a backend authorization token and
 * publishes it reactively. Authorize reads the current credentials, calls the account-tokens
 * endpoint and, on success, sets the token and IsAuthorized. It then schedules IsAuthorized to
 * turn false at the reported expiry time.
 */
using System;
using static TaldeVik.Configuration.ConfigurationManager;
using UniRx;
using UnityEngine;
using Zenject;

namespace TaldeVik.Security
{
    public class BackendAkamaiAuthorizationService : IAkamaiAuthorizationService, IDisposable, IAuthorizationService
    {
        private DateTime expiresAt;
        private IDisposable expirationDisposable;
        private readonly string serverUrl = BuildConfiguration.ServerUrl;
        /// <summary>
        /// Sent as the TaldeVik-Version header on each token request.
        /// </summary>
        private readonly string currentVersion = 14.ToString();

        private readonly ReactiveProperty<string> token = new ReactiveProperty<string>();
        private readonly ReactiveProperty<bool> isAuthorized = new ReactiveProperty<bool>();

        [Inject]
        public IAuthenticationService AuthenticationService { get; }

        public IReadOnlyReactiveProperty<string> AuthorizationToken { get { return token; } }
        public IReadOnlyReactiveProperty<bool> IsAuthorized { get { return isAuthorized; } }

        public void Authorize()
        {
            // Reads the credentials value at call time, so it should run after authentication
            // succeeds. If the value is null, the header is just "Bearer ".
            GetAkamaiTokens(AuthenticationService.Credentials.Value);
        }

        public void ClearAuthorization()
        {
            token.Value = null;
            isAuthorized.Value = false;
        }

        private void GetAkamaiTokens(string credentials)
        {
            var url = $"{serverUrl}/api/v2/accounttokens/";

            var headers = new System.Collections.Generic.Dictionary<string, string>
            {
                {"Authorization", $"Bearer {credentials}"},
                {"TaldeVik-Version", currentVersion},
            };
            
            ObservableWWW.Get(url, headers)
            .DoOnError(ex =>
            {
                // A 401 or 403 is only logged here. The error still reaches the onError handler
                // below, and the token and flag keep their previous values.
                if (ex is WWWErrorException)
                {
                    var wwwError = ex as WWWErrorException;
                    if ((int)wwwError.StatusCode == 401 || (int)wwwError.StatusCode == 403)
                    {
                        Debug.LogWarning("[Authentication] Auth To be Reset in the Web request");
                    }
                }
            })
            .Select(JsonUtility.FromJson<AccountTokens>)
            .Subscribe(accountTokens =>
            {
                token.Value = accountTokens.akamai.token;
                isAuthorized.Value = true;

                // The delay is expiresAt minus the local time. For example, an expiry 30 minutes
                // away makes IsAuthorized false after 30 minutes, while the token value itself
                // stays set.
                expiresAt = DateTime.Parse(accountTokens.akamai.expiresAt);
                // Cancels the previous expiry timer, so only the latest response decides when
                // authorization lapses.
                expirationDisposable?.Dispose();
                // Interval followed by First acts as a single-shot timer.
                expirationDisposable = Observable.Interval(expiresAt - DateTime.Now)
                                                .First()
                                                .Subscribe(_ => { isAuthorized.Value = false; });

            }, ex => Debug.LogException(ex));
        }

        public void Dispose()
        {
            token.Dispose();
            isAuthorized.Dispose();
            expirationDisposable?.Dispose();
        }
    }
}

/*
 * Fetches account tokens from the backend, sending the authentication credential as a bearer
 * token, and exposes the zentatia_epg token as the authorization token. Each Authorize call sends
 * one GET. On success it sets the token, marks the service authorized and starts a one-shot timer
 * that clears IsAuthorized at the parsed expiry time, replacing any earlier timer. Errors are
 * logged, not rethrown.
 */
using System;
using System.Collections.Generic;
using TaldeVik.Configuration;
using UniRx;
using UnityEngine;
using Zenject;

namespace TaldeVik.Security
{
    public class BackendFoxAuthorizationService : IFoxAuthorizationService, IDisposable
    {
        [Inject]
        public IAuthenticationService AuthenticationService { get; }

        public IReadOnlyReactiveProperty<string> AuthorizationToken
        {
            get { return token; }
        }

        public IReadOnlyReactiveProperty<bool> IsAuthorized
        {
            get { return isAuthorized; }
        }

        private readonly string serverUrl = ConfigurationManager.BuildConfiguration.ServerUrl;
        /// <summary>
        /// Sent in the TaldeVik-Version header on every request.
        /// </summary>
        private readonly string currentVersion = 14.ToString();
        private DateTime expiresAt;
        private readonly ReactiveProperty<string> token = new ReactiveProperty<string>();
        private readonly ReactiveProperty<bool> isAuthorized = new ReactiveProperty<bool>();
        private IDisposable expirationDisposable;

        public void Authorize()
        {
            GetAccountTokens(AuthenticationService.Credentials.Value);
        }

        public void ClearAuthorization()
        {
            token.Value = null;
            isAuthorized.Value = false;
        }

        private void GetAccountTokens(string credentials)
        {
            // When no credential is held, this throws synchronously to the Authorize caller,
            // before any request is made.
            if (string.IsNullOrEmpty(credentials))
            {
                throw new Exception("credentials not found for authorization");
            }

            var request = $"{serverUrl}/api/v2/accounttokens/";
            var headers = new Dictionary<string, string> {{"Authorization", "Bearer " + credentials}, {"TaldeVik-Version", currentVersion}};
            // DoOnError only logs a warning for 401 or 403; the error still reaches the Subscribe
            // error handler, which logs the exception.
            ObservableWWW.Get(request, headers)
                .DoOnError(ex =>
                {
                    if (ex is WWWErrorException)
                    {
                        var error = ex as WWWErrorException;
                        if ((int)error.StatusCode == 401 || (int)error.StatusCode == 403)
                        {
                            Debug.LogWarning("[Authentication] Auth To be Reset in the Web request");
                        }
                    }
                })
                .Select(JsonUtility.FromJson<AccountTokens>)
                .Subscribe(accountTokens =>
                {
                    // DateTime.Parse uses the current culture; the delay is expiresAt minus local
                    // now, so a token that expires in 30 minutes sets IsAuthorized false after 30
                    // minutes.
                    expiresAt = DateTime.Parse(accountTokens.zentatia_epg.expiresAt);
                    token.Value = accountTokens.zentatia_epg.token;
                    isAuthorized.Value = true;
                    // Disposing the previous timer first stops an older expiry from undoing a
                    // newer authorization.
                    expirationDisposable?.Dispose();
                    expirationDisposable = Observable.Interval(expiresAt - DateTime.Now).First().Subscribe(_ =>
                    {
                        isAuthorized.Value = false;
                    });
                }, ex => Debug.LogException(ex));
        }

        public void Dispose()
        {
            expirationDisposable?.Dispose();
            token.Dispose();
            isAuthorized.Dispose();
        }
    }

    [Serializable]
    public class TokenData
    {
        public string token;
        public string expiresAt;
    }

    [Serializable]
    public class AccountTokens
    {
        public TokenData akamai;
        public TokenData zentatia_epg;
    }
}

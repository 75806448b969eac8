/*
 * Renews an access token. NortaNorDeeplink holds a token set together with its user name and
 * country. RefreshToken.Request posts a refresh_token grant to the same endpoint used for password
 * login and parses the reply into Output. The Data overload only unpacks its fields into the
 * string overload. HTTP failures are retried, and malformed replies end the sequence without a
 * value.
 */
using System;
using UnityEngine;
using UniRx;
using System.Collections.Generic;

namespace MiriTro.NortaNor
{
    /// <summary>
    /// Plain serializable fields let JsonUtility map them by name; expires_at is kept as a string,
    /// not a parsed time.
    /// </summary>
    [Serializable]
    public class NortaNorDeeplink
    {
        public string access_token;
        public string refresh_token;
        public string expires_at;
        public string username;
        public string countryCode;
    }
}

namespace MiriTro.NortaNor.AuthAPI
{
    public class RefreshToken
    {
        /// <summary>
        /// Bundles the three values that the string overload of Request takes.
        /// </summary>
        public class Data
        {
            public string refreshToken;
            public string username;
            public string country;
        }


        class Input
        {
            public string grant_type;
            public string refresh_token;
            public string Scope;
        }

        /// <summary>
        /// Has the same fields as GetNewToken.Output, so both token replies can be read the same
        /// way.
        /// </summary>
        public class Output
        {
            public string Error;
            public string error_description;
            public string token_type;
            public int expires_in;
            public string refresh_token;
            public string access_token;
        }

        private const string DebugTag = "[RefreshToken]";
        /// <summary>
        /// Same endpoint as the password login; the grant_type in the body selects the refresh
        /// flow.
        /// </summary>
        private const string refreshTokenPath = "/sso/token/"; 

        public static IObservable<RefreshToken.Output> Request(NortaNorSSOConfig config, RefreshToken.Data parameters)
        {
            return Request(config, parameters.refreshToken, parameters.username, parameters.country);
        }
        public static IObservable<RefreshToken.Output> Request(NortaNorSSOConfig config, string refreshToken, string username, string country)
        {
            UriBuilder builder = new UriBuilder(config.serverUrl);
            builder.Path = refreshTokenPath;

            string data =string.Format("grant_type=refresh_token&scope=PRODUCTION&refresh_token={0}&username={1}\\{2}",Uri.EscapeDataString(refreshToken), Uri.EscapeDataString(country), Uri.EscapeDataString(username));
            byte[] reqData = System.Text.Encoding.UTF8.GetBytes(data);

            var headers = new Dictionary<string, string>()
            {
                {"Authorization", string.Format("Bearer {0}", config.Authorization)},
                {"Content-Type", "application/x-www-form-urlencoded"}
            };

            return ObservableWWW.Post(builder.Uri.AbsoluteUri, reqData, headers)
                        .OnErrorRetry((WWWErrorException ex) => 
                        {
                                Debug.LogError(DebugTag + "Failed to refresh token. Trying again. ");
                        }, 10)
                        .Select(JsonUtility.FromJson<RefreshToken.Output>)
                        .CatchIgnore((System.ArgumentException ex) =>
                        {
                            Debug.LogError("Failed to parse the Json.");
                        });
        }
    }
}

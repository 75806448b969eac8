/*
 * Performs the password login. NortaNorSSOConfig carries the server address and the client's Basic
 * credential. GetNewToken.Request posts a form-encoded password grant with the country-qualified
 * user name and the device id, then parses the token reply into Output. HTTP errors are retried,
 * with 401 treated differently, and unparsable replies end the sequence silently.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using TaldeVik;

namespace MiriTro.NortaNor
{
    [Serializable]
    public class NortaNorSSOConfig
    {
        public string serverUrl;
        public string Authorization; // base64 encoded values for tv client app instance
    }
}

namespace MiriTro.NortaNor.AuthAPI
{
    public class GetNewToken
    {
        const string DebugTag = "[GetNewToken] ";

        private const string getNewTokenPath = "/sso/token/";

        /// <summary>
        /// Joins the country code and user name with a single backslash.
        /// </summary>
        private const string usernameFormat = "{0}\\{1}";

        public static IObservable<GetNewToken.Output> Request(NortaNorSSOConfig config, string countryCode, string username, string password)
        {
            Debug.Log(DebugTag + "Sending GetNewToken Request...");

            UriBuilder builder = new UriBuilder(config.serverUrl);
            builder.Path = getNewTokenPath;

            string user = string.Format(usernameFormat, countryCode, username);

            // Both values are escaped, so an & or = in a password cannot split the form fields.
            string data = string.Format("grant_type=password&scope=PRODUCTION&username={0}&password={1}&device_id={2}", Uri.EscapeDataString(user), Uri.EscapeDataString(password), ApplicationState.DeviceID);
            byte[] reqData = System.Text.Encoding.UTF8.GetBytes(data);

            var headers = new Dictionary<string, string>()
            {
                { "Authorization", string.Format("Basic {0}", config.Authorization) },
                {"Content-Type", "application/x-www-form-urlencoded"}
            };

            return ObservableWWW.Post(builder.Uri.AbsoluteUri, reqData, headers)
                       .OnErrorRetry((WWWErrorException ex) =>
                       {
                            Debug.LogError(DebugTag + "Failed to authenticate with user credentials. " + ex.StatusCode);
                            if (ex.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                            {
                                throw ex;
                            }
                       }, 10)
                       .Select(JsonUtility.FromJson<GetNewToken.Output>)
                       .CatchIgnore((System.ArgumentException ex) =>
                       {
                           Debug.LogError("Failed to parse the Json.");
                       });
        }

        [Serializable]
        public class Output
        {
            public string Error;
            public string error_description;
            public string token_type;
            public int expires_in;
            public string refresh_token;
            public string access_token;
        }
    }
}

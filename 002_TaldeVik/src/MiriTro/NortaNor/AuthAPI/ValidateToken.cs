/*
 * Asks the SSO server whether an OAuth access token is still valid. Request posts the token as a
 * form field under the client's Basic credential and retries HTTP failures. It parses the reply
 * and emits its isValid text as a bool.
 */
using System;
using UnityEngine;
using UniRx;
using System.Collections.Generic;

namespace MiriTro.NortaNor.AuthAPI
{
    public static class ValidateToken
    {
        const string DebugTag = "[ValidateToken]";

        private const string path = "/sso/validatetoken";

        public static IObservable<bool> Request(NortaNorSSOConfig config, string accessToken)
        {
            UriBuilder builder = new UriBuilder(config.serverUrl);
            builder.Path = path;

            var data = string.Format("oAuthToken={0}", accessToken);
            var reqData = System.Text.Encoding.UTF8.GetBytes(data);

            var headers = new Dictionary<string, string>()
            {
                {"Authorization", string.Format("Basic {0}", config.Authorization)}
            };

            // Each WWWErrorException is logged and the POST is retried, up to 4 times.
            return ObservableWWW.Post(builder.Uri.AbsoluteUri, reqData, headers)
                        .OnErrorRetry((WWWErrorException ex) => 
                        {
                            Debug.LogError(DebugTag + "Failed to get validation. " + ex.StatusCode);
                        }, 4)
                        .Select(JsonUtility.FromJson<ValidateToken.Output>)
                        .CatchIgnore((System.ArgumentException ex) =>
                        {
                            Debug.LogError("Failed to parse the Json.");
                        })
                        .Select(x => System.Boolean.Parse(x.isValid));
        }

        [Serializable]
        private class Output
        {
            public string oAuthToken;
            public string isValid;
        }
    }
}

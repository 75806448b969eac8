/*
 * Fetches a signed-in user's account details. Request sends a GET with the access token as a
 * bearer credential and retries on HTTP errors. It then parses the JSON body into Response and
 * emits only its AccountDetails. Unlike the token calls, a parse failure is logged and passed on
 * as an error rather than swallowed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using UnityEngine;
using UniRx;

namespace MiriTro.NortaNor.AuthAPI
{
    public static class GetAccountStatus
    {
        public const string DebugTag = "[GetAccountStatus]";

        private const string path = "/DTVLAAccount/1.2/accountstatus";

        public static IObservable<AccountDetails> Request(NortaNorSSOConfig config,
                                                           string accessToken)
        {
            // Setting Path replaces any path already in serverUrl but keeps its scheme, host and
            // port.
            UriBuilder builder = new UriBuilder(config.serverUrl);
            builder.Path = path;

            var headers = new Dictionary<string, string>()
            {
                {"Authorization", string.Format("Bearer {0}", accessToken)}
            };

            // Each WWWErrorException is logged and the GET is resubscribed, up to 4 retries,
            // before the error reaches the subscriber.
            return ObservableWWW.Get(builder.Uri.AbsoluteUri, headers)
                        .OnErrorRetry((WWWErrorException ex) =>
                        {
                            Debug.LogError(DebugTag + "Failed to get validation. " + ex.StatusCode);
                        }, 4)
                        .Select(JsonUtility.FromJson<Response>)
                        .Catch((System.ArgumentException ex) =>
                        {
                            Debug.LogError("Failed to parse the Json.");
                            // JsonUtility throws ArgumentException on malformed JSON, and it is
                            // rethrown here so subscribers see the failure instead of an empty
                            // completion.
                            return Observable.Throw<Response>(ex);
                        })
                        .Select(response => response.AccountDetails);
        }

        [Serializable]
        public class Response
        {
            public AccountDetails AccountDetails;
        }

        [Serializable]
        public class AccountDetails
        {
            public string accountID;
            public string firstName;
            public string lastName;
            public int status;
        }
    }
}

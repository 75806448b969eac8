/*
 * Checks an SSO ticket with the heartbeat endpoint. The config overload unpacks TalvirioSSOConfig
 * into the string overload. That overload signs the language, partner key and ticket id with the
 * secret key and the current UTC time, posts the JSON and parses the reply into Response. Errors
 * from the POST or the parse reach the subscriber unchanged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

namespace MiriTro.Talvirio
{
    public static class SSOHeartbeat
    {
        const string path = "/api/sso/ssoheartbeat";

        public static IObservable<Response> MakeRequest(TalvirioSSOConfig config, string ssoTicketId)
        {
            return MakeRequest(config.Hostname,
                               config.SecretKey,
                               config.Language,
                               config.PartnerKey,
                               ssoTicketId
                              );
        }

        public static IObservable<Response> MakeRequest(string host,
                                                        string secretKey,
                                                        string language,
                                                        string partnerKey,
                                                        string ssoTicketId)
        {
            // Unlike the UriBuilder-based calls, the host is concatenated as given, so it must
            // include the scheme and should not end in a slash.
            string url = host + path;
            var timestamp = DateTime.UtcNow;
            // Signed values in order are language, partner key and ticket id; they must match the
            // Body fields set below.
            string sig = TalvirioSSOApiHelper.GenerateSig(timestamp, secretKey, new[] { language, partnerKey, ssoTicketId });

            var request = new Request();
            // The same DateTime that was signed is sent as ISO 8601 text, so the timestamp and the
            // signature agree.
            request.siginfo = new SigInfo
            {
                sig = sig,
                timestamp = TalvirioSSOApiHelper.ToIso8601(timestamp)
            };
            request.body = new Request.Body
            {
                language = language,
                partnerkey = partnerKey,
                ssoticketid = ssoTicketId
            };

            var bodyBytes = System.Text.Encoding.UTF8.GetBytes(JsonUtility.ToJson(request));
            var headers = new Dictionary<string, string>()
            {
                { "Content-Type", "application/json" }
            };

            return ObservableWWW.Post(url, bodyBytes, headers).Select(JsonUtility.FromJson<Response>);

        }

        [Serializable]
        public class Request
        {
            public SigInfo siginfo;
            public Body body;

            [Serializable]
            new public class Body
            {
                public string language;
                public string partnerkey;
                public string ssoticketid;
            }
        }

        [Serializable]
        public class Response
        {
            public SigInfo siginfo;
            public Body body;

            [Serializable]
            new public class Body
            {
                public int result;
                public string resultcode;
            }
        }
    }
}

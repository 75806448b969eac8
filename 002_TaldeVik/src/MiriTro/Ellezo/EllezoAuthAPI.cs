/*
 * Builds signed requests to a web API that links a device to an account through a registration
 * code. Each request's Authorization header comes from GenerateAuthorizationHeader, which signs a
 * text line with the configured private key using HMAC-SHA1. The nested request classes each build
 * a URL from Config.domain, sign only its path, and return a UniRx observable that sends nothing
 * until a caller subscribes. The caller posts GetRegistrationCode first and passes its code to
 * GetActivateUri, then polls the two GET requests.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using UniRx;
using UnityEngine;

namespace MiriTro.Ellezo
{
    public static class EllezoAuthAPI
    {
        /// <summary>
        /// Reference point for GetCurrentUnixTimestampMillis; it is marked UTC so the subtraction
        /// there compares two UTC values.
        /// </summary>
        private static readonly DateTime UnixEpoch  = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Serializable so Unity can store and edit it inside the installer asset.
        /// </summary>
        [Serializable]
        public class Config
        {
            public string publicKey;
            public string privateKey;
            public string requestorId;
            public string domain;
            public string activationPageUrlAndPath;
            public string loginThanksPageUri;
        }
        
        /// <summary>
        /// Whole milliseconds since UnixEpoch, truncated by the cast; 1.5 seconds after the epoch
        /// gives 1500.
        /// </summary>
        public static long GetCurrentUnixTimestampMillis()
        {
            DateTime dateTime = DateTime.UtcNow;
            var utc = dateTime.ToUniversalTime();
            return (long)(utc - UnixEpoch).TotalMilliseconds;
        }

        /// <summary>
        /// The signed line always starts with "POST" and holds the requestor, a fresh GUID nonce,
        /// the method name, the time and uri, so the header differs on every call. Callers pass
        /// only a path, so query parameters are outside the signature. The result reads "POST
        /// requestor_id=R, nonce=N, signature_method=HMAC-SHA1, request_time=T,
        /// request_uri=/api/v1/authorize.json, public_key=P, signature=S".
        /// </summary>
        public static string GenerateAuthorizationHeader(string uri, Config config)
        {
            var timestamp = GetCurrentUnixTimestampMillis().ToString();
            var nonce = Guid.NewGuid().ToString();
            var signatureMethod = "HMAC-SHA1";
            
            var strToSign = string.Format("POST requestor_id={0}, nonce={1}, signature_method={2}, request_time={3}, request_uri={4}",
                config.requestorId, nonce, signatureMethod, timestamp, uri);
            var signature = EncodeHMAC(strToSign, config.privateKey);
            var authorizationHeader = string.Format("{0}, public_key={1}, signature={2}", strToSign, config.publicKey, signature).Trim();
            return authorizationHeader;
        }

        /// <summary>
        /// Key and input are UTF-8 encoded; the 20-byte HMAC-SHA1 digest comes back as 28 Base64
        /// characters.
        /// </summary>
        public static string EncodeHMAC(string input, string key)
        {
            var keyBytes = Encoding.UTF8.GetBytes(key);
            var hmacsha1 = new HMACSHA1(keyBytes);
            byte[] inputBytes = Encoding.UTF8.GetBytes(input); 
            byte[] hashBytes = hmacsha1.ComputeHash(inputBytes);
            return Convert.ToBase64String(hashBytes);
        }
        
        /// <summary>
        /// Setting Query replaces any query already in activationPageUrlAndPath, so the page
        /// receives only regcode.
        /// </summary>
        public static Uri GetActivateUri(Config config, string regcode)
        {
            var uri = new UriBuilder(config.activationPageUrlAndPath);
            uri.Query = string.Format("regcode={0}", regcode);
            return uri.Uri;
        }
        
        public static class GetRegistrationCode
        {
            [Serializable]
            public class Response
            {
                public string id;
                public string code;
                public string requestor;
                public string mvpd;
                public int generated;
                public int expires;
                public Info info;

                [Serializable]
                public class Info
                {
                    public string deviceId;
                }
            }

            public static IObservable<Response> MakeRequest(Config config, string deviceId)
            {
                var uri = new UriBuilder(config.domain);
                // The same path string is formatted again for signing; both must stay identical so
                // the signed path matches the requested one.
                uri.Path = string.Format("/reggie/v1/{0}/regcode.json", config.requestorId);
                var authorizationHeader = EllezoAuthAPI.GenerateAuthorizationHeader(string.Format("/reggie/v1/{0}/regcode.json", config.requestorId), config);
                var headerTable = new System.Collections.Generic.Dictionary<string, string>();
                headerTable.Add("Authorization", authorizationHeader);
                var formData = string.Format("deviceId={0}&ttl=36000", deviceId);
                var formDataBytes = System.Text.Encoding.UTF8.GetBytes(formData);
                // JsonUtility throws ArgumentException on malformed JSON; the catch logs it and
                // rethrows the same exception so the caller's ArgumentException handler still
                // runs.
                return ObservableWWW.Post(uri.Uri.AbsoluteUri, formDataBytes, headerTable)
                    .Select(JsonUtility.FromJson<Response>)
                    .Catch<Response, ArgumentException>(ex =>
                    {
                        Debug.LogError("[GetRegistrationCode] Failed to parse json response: " + ex.Message);
                        return Observable.Throw<Response>(ex);
                    });
            }
        }

        public static class GetAuthNToken
        {
            const string path = "/api/v1/tokens/authn.json";

            public static IObservable<string> MakeRequest(Config config, string deviceId)
            {
                var uri = new UriBuilder(config.domain);
                uri.Path = path;
                uri.Query = string.Format("deviceId={0}&requestor={1}", deviceId, config.requestorId);
                var authorizationHeader = EllezoAuthAPI.GenerateAuthorizationHeader(path, config);
                var headerTable = new System.Collections.Generic.Dictionary<string, string>();
                headerTable.Add("Authorization", authorizationHeader);
                return ObservableWWW.Get(uri.Uri.AbsoluteUri, headerTable);
            }
        }
        
        public static class Authorize
        {
            const string path = "/api/v1/authorize.json";

            public static IObservable<string> MakeRequest(Config config, string deviceId)
            {
                var uri = new UriBuilder(config.domain);
                uri.Path = path;
                // requestorId is sent as both requestor and resource.
                uri.Query = string.Format("deviceId={0}&requestor={1}&resource={2}", deviceId, config.requestorId, config.requestorId);
                var authorizationHeader = EllezoAuthAPI.GenerateAuthorizationHeader(path, config);
                var headerTable = new System.Collections.Generic.Dictionary<string, string>();
                headerTable.Add("Authorization", authorizationHeader);
                return ObservableWWW.Get(uri.Uri.AbsoluteUri, headerTable);
            }
        }
    }
}

/*
 * Sends the request that turns an authentication token into a session, and models the JSON that
 * goes out and comes back. MakeRequest serializes a Request holding the token and the device model
 * and posts it with the session-service media type. It then reads the session token from the
 * Authorization response header and parses the body into SessionData. The nested classes are
 * Serializable and use lowercase field names so JsonUtility can match them to the JSON keys;
 * JsonUtility reads and writes public fields only, not properties.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UniRx;
using UnityEngine;

namespace MiriTro.Fox.FoxAuthAPI
{
    public class CreateSession
    {
        [Serializable]
        public class Request
        {
            public Device device;
            
            [Serializable]
            public class Device
            {
                public string token;
                public string platform;
            }
        }
        
        /// <summary>
        /// Never passed through JsonUtility, so it can use properties; it pairs the token from the
        /// header with the parsed body.
        /// </summary>
        public class CreateSessionResponse
        {
            public string Token { get; set; }
            public SessionData SessionData { get; set; }
        }

        [Serializable]
        public class SessionData
        {
            public string id;

            public string type;

            public string ip_address;

            public Device device;

            public User user;

            /// <summary>
            /// generated_on, updated_on and expires_on stay as strings; only expires_on gets a
            /// parsed accessor, ExpiresOn.
            /// </summary>
            public string generated_on;

            public string updated_on;

            public string expires_on;

            public AvailableContent available_content;

            public Partner partner;

            public List<Link> links;

            [Serializable]
            public class Device
            {
                public string id;

                public string platform;
            }

            [Serializable]
            public class BillingLocation
            {
                public string type;

                public string zip_code;
            }

            [Serializable]
            public class Registration
            {
                public string auth_provider;

                public List<string> entitlements;

                public DateTime expires_on;
            }
            
            [Serializable]
            public class User
            {
                public string id;

                public string ipid;

                public BillingLocation billing_location;

                public Registration registration;
            }

            [Serializable]
            public class National
            {
                public List<string> call_signs;
            }

            [Serializable]
            public class Location
            {
                public string type;

                public string zip_code;

                public string country_code;
            }

            [Serializable]
            public class Geo
            {
                public Location location;

                public List<string> rsn_channel_groups;

                public List<string> rsn_call_signs;

                public List<string> affiliate_call_signs;
            }

            /// <summary>
            /// Same shape as Location without country_code; Home uses it.
            /// </summary>
            [Serializable]
            public class Location2
            {
                public string type;

                public string zip_code;
            }

            [Serializable]
            public class Team
            {
                public string id;

                public string name;

                public string sport;
            }

            [Serializable]
            public class Home
            {
                public Location2 location;

                public List<string> rsn_channel_groups;

                public List<string> rsn_call_signs;

                public List<string> affiliate_call_signs;

                public List<Team> teams;
            }

            [Serializable]
            public class AvailableContent
            {
                public National national;

                public Geo geo;

                public Home home;
            }

            [Serializable]
            public class Partner
            {
                public string name;
            }

            [Serializable]
            public class Link
            {
                public string rel;

                public string method;

                public string href;
            }

            /// <summary>
            /// Convert.ToDateTime parses on every read using the current culture, throws
            /// FormatException on text it cannot parse, and returns DateTime.MinValue for a null
            /// expires_on.
            /// </summary>
            public DateTime ExpiresOn { get { return Convert.ToDateTime(expires_on); } }
        }

        private const string CreateSessionUri = "/sessions/registered";
        /// <summary>
        /// Content-Type and Accept carry the same versioned vendor media type.
        /// </summary>
        private const string ContentTypeHeaderValue = "application/vnd.session-service+json; version=1";
        private const string AcceptHeaderValue = "application/vnd.session-service+json; version=1";

        public IObservable<CreateSessionResponse> MakeRequest(string serverUrl, string authenticationCredentials)
        {
            // The credential from authentication goes in device.token, and SystemInfo.deviceModel
            // fills the platform field.
            var requestBody = new Request{device = new Request.Device{token = authenticationCredentials, platform = SystemInfo.deviceModel}};
            // Plain concatenation: no slash is added or removed between serverUrl and the path.
            var uri = serverUrl + CreateSessionUri;
            // prettyPrint is on, so the posted JSON contains line breaks and indentation.
            var json = JsonUtility.ToJson(requestBody, true);
            byte[] postBytes = Encoding.UTF8.GetBytes(json);
            var headers = new Dictionary<string, string> {{"Content-Type", ContentTypeHeaderValue}, { "Accept", AcceptHeaderValue}};

            // The observable is cold, so the POST starts only on subscription; a network or HTTP
            // error arrives as OnError with a WWWErrorException and skips the Select.
            return ObservableWWW.PostWWW(uri, postBytes, headers)
                .Where(www => www.isDone)
                .Select(www =>
                {
                    // responseHeaders is a dictionary, so a response without an Authorization
                    // header makes the indexer throw KeyNotFoundException, which Select passes on
                    // to subscribers as an error.
                    var body = Encoding.UTF8.GetString(www.bytes);
                    return new CreateSessionResponse
                    {
                        Token = www.responseHeaders["Authorization"],
                        SessionData = JsonUtility.FromJson<SessionData>(body)
                    };
                });
        }
    }
}

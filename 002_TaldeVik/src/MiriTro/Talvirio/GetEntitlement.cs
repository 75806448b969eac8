/*
 * Asks the entitlement service which assets a portal user may access. MakeRequest builds a signed
 * JSON request from TalvirioDESConfig, posts it and parses the reply into Reponse. The signature
 * comes from TalvirioSSOApiHelper over the time, the partner password and the body's values in a
 * fixed order, so the body and the signed list must stay in step. No retry or error handling is
 * added, so HTTP and parse errors reach the subscriber.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UniRx;

namespace MiriTro.Talvirio
{
    public static class GetEntitlement
    {
        private const string path = "/api/getentitlement";
        private const string mode = "flat";

        public static IObservable<Reponse> MakeRequest(TalvirioDESConfig config, string portalUserId)
        {
            var builder = new UriBuilder(config.Domain);
            builder.Path = path;

            // One UTC instant feeds both the timestamp text and the signature, so the two describe
            // the same moment.
            DateTime date = DateTime.UtcNow;
            string timestamp = TalvirioSSOApiHelper.ToIso8601(date);
            // The order matters: the signature joins these values with no separator, giving
            // "defaultampkgid".
            string[] objtype = { "default", "ampkgid" };

            Request body = new Request
            {
                siginfo = new SigInfo
                {
                    sig = TalvirioSSOApiHelper.GenerateSig(date, config.PartnerPassword,
                                                        new[] { config.Language, mode, string.Concat(objtype), config.PartnerKey, portalUserId }),
                    timestamp = timestamp
                },
                body = new Request.Body
                {
                    language = config.Language,
                    partnerkey = config.PartnerKey,
                    portaluserid = portalUserId,
                    objtype = objtype,
                    mode = mode
                }
            };

            var headers = new Dictionary<string, string>()
            {
                { "Content-Type", "application/json" }
            };

            // JsonUtility writes public fields by name, so the field names of Request and its Body
            // are the JSON keys the service receives.
            var bodyBytes = System.Text.Encoding.UTF8.GetBytes(JsonUtility.ToJson(body));

            return ObservableWWW.Post(builder.Uri.AbsoluteUri, bodyBytes, headers).Select(JsonUtility.FromJson<Reponse>);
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
                public string portaluserid;
                public string[] objtype;
                public string mode;
            }
        }

        [Serializable]
        public class Reponse
        {
            public SigInfo siginfo;
            public Body body;

            [Serializable]
            new public class Body
            {
                public EntitlementAttributes entitlementattributes;
                public MappedAssetId[] mappedassetid;
                public int result;
                public string resultcode;

                [Serializable]
                new public class EntitlementAttributes
                {
                    public string hash;
                    public string statuscode;
                    public string statusdescription;
                }

                [Serializable]
                new public class MappedAssetId
                {
                    public string assetid;
                }
            }
        }
    }
}

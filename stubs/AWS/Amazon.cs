// Stand-in for the AWS SDK for Unity (Amazon, Amazon.Runtime, Amazon.CognitoIdentity): set-up
// calls, regions and credentials. Nothing here talks to AWS.
using System.Collections.Generic;
using UnityEngine;

namespace Amazon
{
    public static class UnityInitializer
    {
        public static GameObject Host { get; private set; }

        public static void AttachToGameObject(GameObject gameObject)
        {
            Host = gameObject;
        }
    }

    public static class AWSConfigs
    {
        public enum HttpClientOption
        {
            UnityWWW,
            UnityWebRequest
        }

        public static HttpClientOption HttpClient { get; set; }
    }

    public class RegionEndpoint
    {
        static readonly Dictionary<string, RegionEndpoint> known = new Dictionary<string, RegionEndpoint>();

        public static readonly RegionEndpoint USEast1 = Get("us-east-1");

        public string SystemName { get; private set; }

        RegionEndpoint(string systemName)
        {
            SystemName = systemName;
        }

        static RegionEndpoint Get(string systemName)
        {
            RegionEndpoint region;
            if (!known.TryGetValue(systemName, out region))
            {
                region = new RegionEndpoint(systemName);
                known[systemName] = region;
            }
            return region;
        }

        public static RegionEndpoint GetBySystemName(string systemName)
        {
            return Get(systemName);
        }

        public override string ToString()
        {
            return SystemName;
        }
    }
}

namespace Amazon.Runtime
{
    public abstract class AWSCredentials
    {
    }
}

namespace Amazon.CognitoIdentity
{
    public class CognitoAWSCredentials : Amazon.Runtime.AWSCredentials
    {
        public string IdentityPoolId { get; private set; }
        public RegionEndpoint Region { get; private set; }

        public CognitoAWSCredentials(string identityPoolId, RegionEndpoint region)
        {
            IdentityPoolId = identityPoolId;
            Region = region;
        }
    }
}

// The backend stand-in's account tokens (GET api/<version>/accounttokens/): the stream tokens of a
// signed-in device (the CDN's "akamai" token and the "zentatia_epg" API token, each with its expiry),
// answered from the data document (data/api/<version>/accounttokens.json, or what was POSTed there)
// only to a request whose "Authorization: Bearer <token>" is a token issued to a device signed in by
// test code (AuthorizeDevice); any other request is answered 401.
using System.Net;

namespace TaldeVik.Backend
{
    public partial class BackendServer
    {
        bool AccountTokens(HttpListenerRequest request, HttpListenerResponse response, string[] segments)
        {
            if (request.HttpMethod != "GET" || segments.Length != 3 || segments[0] != "api" || segments[2] != "accounttokens")
            {
                return false;
            }
            const string bearer = "Bearer ";
            var header = request.Headers["Authorization"] ?? string.Empty;
            bool signedIn;
            lock (deviceTokens)
            {
                signedIn = header.StartsWith(bearer) && deviceTokens.ContainsValue(header.Substring(bearer.Length));
            }
            if (signedIn)
            {
                return false;
            }
            Reply(response, 401, Json, Detail("Authentication credentials were not provided."));
            return true;
        }
    }
}

// The backend stand-in's social part: the Facebook session, friends and friend requests, which answer
// per signed-in user and so are computed rather than served from files. The users (with their
// Facebook ids) and the first friendships and friend requests come from data/api/v2/users/,
// data/api/v2/friendships/ and data/api/v2/friend-requests/ and are then kept in memory.
// - POST api/v2/sessions/facebook/ (form access_token): a Facebook token names its Facebook user
//   before its first '.' (as the Facebook stand-in issues them); the user with that facebook_id gets
//   a new session token: {access_token: {token, expires}, user}; 401 for an unknown user.
// - With "Authorization: Bearer <session token>" (else 401): GET api/v2/friends/ and
//   api/v2/friend-requests/ (the user's pending ones), POST api/v2/users/{id}/friend-requests/,
//   PATCH a request's url with {"status": "accepted"|"rejected"} (its receiver; accepting makes a
//   friendship), DELETE a pending request's url (either side) or a friendship's url (either friend).
// - Sharing in the headset: GET dialog/share is Facebook's share dialog (its host www.facebook.com is
//   pointed at this server by the hosts table): the link shared and a "Post" link to its redirect_uri;
//   GET share/interstitial.html?redirect_url=… (the app's page after it) sends the browser on to
//   redirect_url (the app's own scheme, which closes the web view) with a redirect.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TaldeVik.Backend
{
    public partial class BackendServer
    {
        class SocialRequest
        {
            public int Id;
            public int From;
            public int To;
            public string Status;
        }

        class Friendship
        {
            public int Id;
            public int[] Users;
        }

        readonly object social = new object();
        Dictionary<int, JObject> users;
        readonly Dictionary<string, int> sessions = new Dictionary<string, int>();
        readonly List<SocialRequest> requests = new List<SocialRequest>();
        readonly List<Friendship> friendships = new List<Friendship>();
        int nextRequestId, nextFriendshipId;

        bool ServeSocial(HttpListenerRequest request, HttpListenerResponse response, string key)
        {
            if (request.HttpMethod == "GET" && SharePage(request, response, key))
            {
                return true;
            }
            var parts = key.Split('/');
            if (parts.Length < 3 || parts[0] != "api" || parts[1] != "v2")
            {
                return false;
            }
            var path = parts.Skip(2).ToArray();
            var method = request.HttpMethod;
            var server = request.Url.GetLeftPart(UriPartial.Authority);
            lock (social)
            {
                LoadSocial(server);
                if (method == "POST" && path.Length == 2 && path[0] == "sessions" && path[1] == "facebook")
                {
                    Session(request, response);
                    return true;
                }
                var isFriends = path.Length == 1 && path[0] == "friends" && method == "GET";
                var isRequests = path[0] == "friend-requests" && (path.Length == 1 ? method == "GET" : path.Length == 2 && (method == "PATCH" || method == "DELETE"));
                var isNewRequest = path.Length == 3 && path[0] == "users" && path[2] == "friend-requests" && method == "POST";
                var isFriendship = path.Length == 2 && path[0] == "friendships" && method == "DELETE";
                if (!isFriends && !isRequests && !isNewRequest && !isFriendship)
                {
                    return false;
                }
                int me;
                if (!Authorized(request, out me))
                {
                    Reply(response, 401, Json, Detail("Authentication credentials were not provided."));
                    return true;
                }
                if (isFriends)
                {
                    var friends = friendships.Where(f => f.Users.Contains(me)).Select(f =>
                    {
                        var user = (JObject)users[f.Users.First(u => u != me)].DeepClone();
                        user["friendship_url"] = FriendshipUrl(server, f.Id);
                        return user;
                    }).ToList();
                    ReplyJson(response, 200, new JObject { { "count", friends.Count }, { "results", new JArray(friends) } });
                }
                else if (isRequests && path.Length == 1)
                {
                    var mine = requests.Where(r => r.Status == "pending" && (r.From == me || r.To == me)).Select(r => RequestJson(server, r)).ToList();
                    ReplyJson(response, 200, new JObject { { "count", mine.Count }, { "results", new JArray(mine) } });
                }
                else if (isNewRequest)
                {
                    NewRequest(response, server, me, path[1]);
                }
                else if (isRequests)
                {
                    int id;
                    var found = int.TryParse(path[1], out id) ? requests.FirstOrDefault(r => r.Id == id && r.Status == "pending") : null;
                    if (method == "PATCH")
                    {
                        Respond(request, response, server, me, found);
                    }
                    else if (found == null || (found.From != me && found.To != me))
                    {
                        Reply(response, 404, Json, Detail("Not found."));
                    }
                    else
                    {
                        requests.Remove(found);
                        Reply(response, 204, null, new byte[0]);
                    }
                }
                else
                {
                    int id;
                    var found = int.TryParse(path[1], out id) ? friendships.FirstOrDefault(f => f.Id == id && f.Users.Contains(me)) : null;
                    if (found == null)
                    {
                        Reply(response, 404, Json, Detail("Not found."));
                    }
                    else
                    {
                        friendships.Remove(found);
                        Reply(response, 204, null, new byte[0]);
                    }
                }
                return true;
            }
        }

        void LoadSocial(string server)
        {
            if (users != null)
            {
                return;
            }
            users = new Dictionary<int, JObject>();
            foreach (JObject user in SeedResults("api/v2/users/index.json", server))
            {
                users[(int)user["id"]] = user;
            }
            foreach (var friendship in SeedResults("api/v2/friendships/index.json", server))
            {
                friendships.Add(new Friendship { Id = (int)friendship["id"], Users = friendship["users"].ToObject<int[]>() });
            }
            foreach (var request in SeedResults("api/v2/friend-requests/index.json", server))
            {
                requests.Add(new SocialRequest { Id = (int)request["id"], From = (int)request["from_user"], To = (int)request["to_user"], Status = (string)request["status"] });
            }
            nextFriendshipId = friendships.Select(f => f.Id).DefaultIfEmpty(0).Max() + 1;
            nextRequestId = requests.Select(r => r.Id).DefaultIfEmpty(0).Max() + 1;
        }

        IEnumerable<JToken> SeedResults(string file, string server)
        {
            var path = Path.Combine(dataDir, file.Replace('/', Path.DirectorySeparatorChar));
            if (!File.Exists(path))
            {
                return Enumerable.Empty<JToken>();
            }
            var document = JObject.Parse(File.ReadAllText(path).Replace(Placeholder, server));
            return document["results"] as JArray ?? new JArray();
        }

        void Session(HttpListenerRequest request, HttpListenerResponse response)
        {
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }
            var token = (string)FormToJson(body)["access_token"] ?? string.Empty;
            var dot = token.IndexOf('.');
            var facebookId = dot > 0 ? token.Substring(0, dot) : null;
            var user = users.Values.FirstOrDefault(u => facebookId != null && (string)u["facebook_id"] == facebookId);
            if (user == null)
            {
                Reply(response, 401, Json, Detail("Invalid Facebook access token."));
                return;
            }
            var session = Guid.NewGuid().ToString("N");
            sessions[session] = (int)user["id"];
            ReplyJson(response, 201, new JObject
            {
                { "access_token", new JObject { { "token", session }, { "expires", DateTime.UtcNow.AddDays(60).ToString("o") } } },
                { "user", PublicUser((int)user["id"]) }
            });
        }

        static bool SharePage(HttpListenerRequest request, HttpListenerResponse response, string key)
        {
            if (key == "dialog/share")
            {
                var html = "<!DOCTYPE html>\n<html><head><title>Share</title></head><body>\n<p>"
                    + WebUtility.HtmlEncode(request.QueryString["href"] ?? "") + "</p>\n<a href=\""
                    + WebUtility.HtmlEncode(request.QueryString["redirect_uri"] ?? "") + "\">Post</a>\n</body></html>\n";
                Reply(response, 200, "text/html", Encoding.UTF8.GetBytes(html));
                return true;
            }
            var next = request.QueryString["redirect_url"];
            if (key == "share/interstitial.html" && !string.IsNullOrEmpty(next))
            {
                response.RedirectLocation = next;
                Reply(response, 302, null, new byte[0]);
                return true;
            }
            return false;
        }

        bool Authorized(HttpListenerRequest request, out int userId)
        {
            userId = 0;
            var header = request.Headers["Authorization"] ?? string.Empty;
            return header.StartsWith("Bearer ") && sessions.TryGetValue(header.Substring(7).Trim(), out userId);
        }

        void NewRequest(HttpListenerResponse response, string server, int me, string target)
        {
            int to;
            if (!int.TryParse(target, out to) || !users.ContainsKey(to) || to == me)
            {
                Reply(response, 404, Json, Detail("Not found."));
                return;
            }
            var related = friendships.Any(f => f.Users.Contains(me) && f.Users.Contains(to))
                || requests.Any(r => r.Status == "pending" && r.From == me && r.To == to);
            if (related)
            {
                Reply(response, 400, Json, Detail("A friendship or a pending request already exists."));
                return;
            }
            var created = new SocialRequest { Id = nextRequestId++, From = me, To = to, Status = "pending" };
            requests.Add(created);
            ReplyJson(response, 201, RequestJson(server, created));
        }

        void Respond(HttpListenerRequest request, HttpListenerResponse response, string server, int me, SocialRequest found)
        {
            if (found == null || found.To != me)
            {
                Reply(response, 404, Json, Detail("Not found."));
                return;
            }
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }
            string status = null;
            try
            {
                status = (string)JObject.Parse(body)["status"];
            }
            catch (JsonException)
            {
            }
            if (status != "accepted" && status != "rejected")
            {
                Reply(response, 400, Json, Detail("Status must be accepted or rejected."));
                return;
            }
            found.Status = status;
            requests.Remove(found);
            var answer = RequestJson(server, found);
            if (status == "accepted")
            {
                var friendship = new Friendship { Id = nextFriendshipId++, Users = new[] { found.From, found.To } };
                friendships.Add(friendship);
                answer["friendship_url"] = FriendshipUrl(server, friendship.Id);
            }
            ReplyJson(response, 200, answer);
        }

        JObject RequestJson(string server, SocialRequest request)
        {
            return new JObject
            {
                { "url", server + "/api/v2/friend-requests/" + request.Id + "/" },
                { "status", request.Status },
                { "from_user", PublicUser(request.From) },
                { "to_user", PublicUser(request.To) }
            };
        }

        JObject PublicUser(int id)
        {
            var user = (JObject)users[id].DeepClone();
            user.Remove("facebook_id");
            return user;
        }

        static string FriendshipUrl(string server, int id)
        {
            return server + "/api/v2/friendships/" + id + "/";
        }

        static void ReplyJson(HttpListenerResponse response, int status, JObject body)
        {
            Reply(response, status, Json, Encoding.UTF8.GetBytes(body.ToString(Formatting.None)));
        }
    }
}

// A local stand-in for the Parse server of the tune-in alerts (the settings' ParseServerPath): the
// Parse REST API as the app's ParseClient calls it, on System.Net.HttpListener, with the objects of
// each class kept in memory:
// - every request names the application id this server answers for (X-Parse-Application-Id),
//   else 403 {"error": "unauthorized"};
// - POST users signs a user up (username and password required, a taken username refused) and
//   answers its objectId and a new session token; GET users/me answers the user of the session
//   token sent (X-Parse-Session-Token), else error 209;
// - POST classes/<Class> creates an object (objectId, createdAt); GET classes/<Class> answers the
//   class's objects; PUT classes/<Class>/<objectId> updates one (the fields sent replace the stored
//   ones; updatedAt);
// - installations[/<objectId>] is class _Installation, users[/<objectId>] class _User; a POST of an
//   installation whose installationId is stored updates that installation, as Parse does.
// Errors are Parse's {"code": n, "error": text}: 400, or 404 for an unknown object.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TaldeVik.Parse.Server
{
    public class ParseServer : IDisposable
    {
        public const string DefaultPrefix = "http://127.0.0.1:5082/parse/";
        public const string DefaultApplicationId = "taldevik";
        const string UserClass = "_User";
        const string InstallationClass = "_Installation";
        const string IdChars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
        static readonly string[] Reserved = { "objectId", "createdAt", "updatedAt", "sessionToken", "password" };

        readonly object gate = new object();
        readonly Random random = new Random();
        readonly string applicationId;
        readonly Dictionary<string, List<JObject>> classes = new Dictionary<string, List<JObject>>();
        /// <summary>Session token → the user's objectId.</summary>
        readonly Dictionary<string, string> sessions = new Dictionary<string, string>();
        HttpListener listener;
        string basePath;
        int requests;

        public ParseServer(string applicationId = DefaultApplicationId)
        {
            this.applicationId = applicationId;
        }

        public string Prefix { get; private set; }

        public void Start(string prefix)
        {
            Prefix = prefix;
            basePath = new Uri(prefix.Replace("+", "localhost").Replace("*", "localhost")).AbsolutePath;
            listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            listener.BeginGetContext(OnContext, listener);
        }

        public void Stop()
        {
            if (listener == null) return;
            listener.Close();
            listener = null;
        }

        public void Dispose()
        {
            Stop();
        }

        /// <summary>How many requests were sent here (answered or refused); lets a test wait for one.</summary>
        public int Requests { get { return requests; } }

        /// <summary>Copies of the stored objects of a class.</summary>
        public IList<JObject> Objects(string className)
        {
            lock (gate)
            {
                return Class(className).Select(o => (JObject)o.DeepClone()).ToList();
            }
        }

        void OnContext(IAsyncResult result)
        {
            var source = (HttpListener)result.AsyncState;
            HttpListenerContext context;
            try
            {
                context = source.EndGetContext(result);
                source.BeginGetContext(OnContext, source);
            }
            catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
            {
                return;
            }
            try
            {
                Serve(context.Request, context.Response);
            }
            catch (Exception e)
            {
                Reply(context.Response, 500, Error(1, e.Message));
            }
        }

        void Serve(HttpListenerRequest request, HttpListenerResponse response)
        {
            System.Threading.Interlocked.Increment(ref requests);
            if (request.Headers["X-Parse-Application-Id"] != applicationId)
            {
                Reply(response, 403, new JObject { { "error", "unauthorized" } });
                return;
            }
            var path = request.Url.AbsolutePath;
            path = path.StartsWith(basePath, StringComparison.Ordinal) ? path.Substring(basePath.Length) : path;
            var segments = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToArray();
            JObject body;
            if (!TryReadBody(request, out body))
            {
                Reply(response, 400, Error(107, "invalid JSON"));
                return;
            }
            var session = request.Headers["X-Parse-Session-Token"];

            string className, id;
            if (segments.Length == 2 && segments[0] == "users" && segments[1] == "me" && request.HttpMethod == "GET")
            {
                Me(response, session);
                return;
            }
            if ((segments.Length == 1 || segments.Length == 2) && (segments[0] == "users" || segments[0] == "installations"))
            {
                className = segments[0] == "users" ? UserClass : InstallationClass;
                id = segments.Length == 2 ? segments[1] : null;
            }
            else if ((segments.Length == 2 || segments.Length == 3) && segments[0] == "classes")
            {
                className = segments[1];
                id = segments.Length == 3 ? segments[2] : null;
            }
            else
            {
                Reply(response, 404, Error(119, "unknown path: " + path));
                return;
            }

            lock (gate)
            {
                switch (request.HttpMethod + (id == null ? "" : " id"))
                {
                    case "POST":
                        Create(response, className, body);
                        break;
                    case "GET":
                        Reply(response, 200, new JObject { { "results", new JArray(Class(className).Select(o => o.DeepClone())) } });
                        break;
                    case "PUT id":
                        Update(response, className, id, body);
                        break;
                    default:
                        Reply(response, 405, Error(119, request.HttpMethod + " is not allowed here"));
                        break;
                }
            }
        }

        void Me(HttpListenerResponse response, string session)
        {
            lock (gate)
            {
                string userId;
                var user = session != null && sessions.TryGetValue(session, out userId) ? Find(UserClass, userId) : null;
                if (user == null)
                {
                    Reply(response, 400, Error(209, "Invalid session token"));
                    return;
                }
                var answer = (JObject)user.DeepClone();
                answer["sessionToken"] = session;
                Reply(response, 200, answer);
            }
        }

        void Create(HttpListenerResponse response, string className, JObject body)
        {
            var now = Now();
            if (className == UserClass)
            {
                var username = (string)body["username"];
                var password = (string)body["password"];
                if (string.IsNullOrEmpty(username))
                {
                    Reply(response, 400, Error(200, "bad or missing username"));
                    return;
                }
                if (string.IsNullOrEmpty(password))
                {
                    Reply(response, 400, Error(201, "password is required"));
                    return;
                }
                if (Class(UserClass).Any(u => (string)u["username"] == username))
                {
                    Reply(response, 400, Error(202, "Account already exists for this username."));
                    return;
                }
                var user = Stored(body, NewId(), now);
                Class(UserClass).Add(user);
                var token = "r:" + Guid.NewGuid().ToString("N");
                sessions[token] = (string)user["objectId"];
                Reply(response, 201, new JObject { { "objectId", user["objectId"] }, { "createdAt", now }, { "sessionToken", token } });
                return;
            }
            var installationId = className == InstallationClass ? (string)body["installationId"] : null;
            var same = string.IsNullOrEmpty(installationId) ? null : Class(InstallationClass).FirstOrDefault(i => (string)i["installationId"] == installationId);
            if (same != null)
            {
                Merge(same, body, now);
                Reply(response, 200, new JObject { { "objectId", same["objectId"] }, { "createdAt", same["createdAt"] }, { "updatedAt", now } });
                return;
            }
            var created = Stored(body, NewId(), now);
            Class(className).Add(created);
            Reply(response, 201, new JObject { { "objectId", created["objectId"] }, { "createdAt", now } });
        }

        void Update(HttpListenerResponse response, string className, string id, JObject body)
        {
            var found = Find(className, id);
            if (found == null)
            {
                NotFound(response);
                return;
            }
            var now = Now();
            Merge(found, body, now);
            Reply(response, 200, new JObject { { "updatedAt", now } });
        }

        List<JObject> Class(string className)
        {
            List<JObject> objects;
            if (!classes.TryGetValue(className, out objects)) classes[className] = objects = new List<JObject>();
            return objects;
        }

        JObject Find(string className, string id)
        {
            return Class(className).FirstOrDefault(o => (string)o["objectId"] == id);
        }

        static JObject Stored(JObject body, string id, string now)
        {
            var stored = new JObject { { "objectId", id }, { "createdAt", now }, { "updatedAt", now } };
            Merge(stored, body, now);
            return stored;
        }

        /// <summary>Sets the fields sent (but the ones the server keeps); a Parse "Delete" op removes one.</summary>
        static void Merge(JObject stored, JObject body, string now)
        {
            foreach (var field in body.Properties().Where(p => !Reserved.Contains(p.Name)))
            {
                var op = field.Value as JObject;
                if (op != null && (string)op["__op"] == "Delete") stored.Remove(field.Name);
                else stored[field.Name] = field.Value.DeepClone();
            }
            stored["updatedAt"] = now;
        }

        string NewId()
        {
            var chars = new char[10];
            for (var i = 0; i < chars.Length; i++) chars[i] = IdChars[random.Next(IdChars.Length)];
            return new string(chars);
        }

        static string Now()
        {
            return DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'");
        }

        static bool TryReadBody(HttpListenerRequest request, out JObject body)
        {
            body = new JObject();
            string text;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                text = reader.ReadToEnd();
            }
            if (string.IsNullOrWhiteSpace(text)) return true;
            try
            {
                body = JObject.Parse(text);
                return true;
            }
            catch (JsonException)
            {
                return false;
            }
        }

        static JObject Error(int code, string text)
        {
            return new JObject { { "code", code }, { "error", text } };
        }

        static void NotFound(HttpListenerResponse response)
        {
            Reply(response, 404, Error(101, "Object not found."));
        }

        static void Reply(HttpListenerResponse response, int status, JObject json)
        {
            var bytes = Encoding.UTF8.GetBytes(json.ToString(Formatting.None));
            try
            {
                response.StatusCode = status;
                response.ContentType = "application/json";
                response.ContentLength64 = bytes.Length;
                response.OutputStream.Write(bytes, 0, bytes.Length);
                response.Close();
            }
            catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is IOException)
            {
            }
        }
    }
}

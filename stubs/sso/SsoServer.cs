// A local stand-in for the TV providers' sign-in servers (Fox, Ellezo, NortaNor, Telroria, Talvirio),
// on System.Net.HttpListener; the settings of each provider point its hosts here. It answers the
// requests the app's sign-in code sends, with state kept in memory:
// - registration codes for a device (Fox's registration page, Ellezo's regcode), approved by the
//   user on the provider's activation page (or by Approve), then exchanged for an access token;
// - password sign-in against the accounts given (AddAccount): NortaNor's token grants and refresh,
//   Telroria's login page (its answer comes back to the app as a message in the app's scheme),
//   Talvirio's login page (an SSO ticket) and heartbeat;
// - sessions for a token (Fox) with refresh;
// - refusals (401/403/404/410, or an error result) for bad, unknown or expired codes, tokens,
//   tickets and sessions.
// The providers' authorization of a channel is a subscription check: it answers "not authorized"
// (NortaNor's account status: 0, not the active 100) unless Subscribed is set (only tests set it).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TaldeVik.Sso
{
    public class SsoServer : IDisposable
    {
        public const string DefaultPrefix = "http://127.0.0.1:5081/";
        const string Json = "application/json";
        const string Html = "text/html";

        class Grant
        {
            public string User;
            public DateTime Expires;
        }

        class Registration
        {
            public string Code;
            public string DeviceId;
            public DateTime Expires;
            public string ApprovedBy;
        }

        class Session
        {
            public string Id;
            public string Token;
            public string User;
            public DateTime Expires;
        }

        readonly object gate = new object();
        readonly Random random = new Random();
        readonly Dictionary<string, string> accounts = new Dictionary<string, string>();
        readonly Dictionary<string, Registration> registrations = new Dictionary<string, Registration>();
        readonly Dictionary<string, Grant> accessTokens = new Dictionary<string, Grant>();
        readonly Dictionary<string, string> refreshTokens = new Dictionary<string, string>();
        readonly Dictionary<string, Session> sessions = new Dictionary<string, Session>();
        readonly Dictionary<string, Grant> tickets = new Dictionary<string, Grant>();
        HttpListener listener;

        public string Prefix { get; private set; }

        /// <summary>The answer of the providers' subscription check for every account; false unless a test sets it.</summary>
        public bool Subscribed { get; set; }

        public TimeSpan CodeLifetime { get; set; } = TimeSpan.FromMinutes(30);
        public TimeSpan TokenLifetime { get; set; } = TimeSpan.FromHours(1);
        public TimeSpan SessionLifetime { get; set; } = TimeSpan.FromMinutes(15);
        public TimeSpan TicketLifetime { get; set; } = TimeSpan.FromHours(1);

        /// <summary>The last registration code handed out (the one the provider's page shows).</summary>
        public string LastCode { get; private set; }

        readonly List<string> log = new List<string>();

        /// <summary>Every request answered so far, as "METHOD /path status" (a copy).</summary>
        public List<string> Log
        {
            get { lock (log) return new List<string>(log); }
        }

        public void AddAccount(string user, string password)
        {
            lock (gate) accounts[user] = password;
        }

        /// <summary>The user approves a registration code, as on the provider's activation page.</summary>
        public bool Approve(string code, string user = "viewer")
        {
            lock (gate)
            {
                Registration registration;
                if (code == null || !registrations.TryGetValue(code, out registration) || registration.Expires < DateTime.UtcNow) return false;
                registration.ApprovedBy = user;
                return true;
            }
        }

        /// <summary>
        /// The user signs in with the provider's own app, which hands the tokens to this app in a deep
        /// link (NortaNor): an access token and a refresh token for the account, as a password grant gives.
        /// </summary>
        public KeyValuePair<string, string> SignInElsewhere(string user)
        {
            lock (gate)
            {
                var tokens = Tokens(user);
                return new KeyValuePair<string, string>((string)tokens["access_token"], (string)tokens["refresh_token"]);
            }
        }

        /// <summary>Everything handed out so far runs out: codes, access tokens, sessions and tickets (refresh tokens stay).</summary>
        public void ExpireAll()
        {
            lock (gate)
            {
                var past = DateTime.UtcNow.AddSeconds(-1);
                foreach (var r in registrations.Values.Where(r => r.ApprovedBy == null)) r.Expires = past;
                foreach (var g in accessTokens.Values) g.Expires = past;
                foreach (var s in sessions.Values) s.Expires = past;
                foreach (var t in tickets.Values) t.Expires = past;
            }
        }

        /// <summary>The refresh tokens handed out so far are refused from now on.</summary>
        public void RevokeRefreshTokens()
        {
            lock (gate) refreshTokens.Clear();
        }

        public void Start(string prefix = DefaultPrefix)
        {
            Prefix = prefix;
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
            var request = context.Request;
            var response = context.Response;
            var path = string.Join("/", request.Url.AbsolutePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries));
            try
            {
                var fields = Fields(request, out var json);
                lock (gate) Serve(request.HttpMethod, path, fields, json, request.Headers, response);
            }
            catch (Exception e)
            {
                Reply(response, 500, "text/plain", e.Message);
            }
            lock (log) log.Add(request.HttpMethod + " /" + path + " " + response.StatusCode);
            try { response.Close(); } catch (Exception) { }
        }

        /// <summary>The query's and the form body's fields; a JSON body is given as json.</summary>
        static Dictionary<string, string> Fields(HttpListenerRequest request, out JObject json)
        {
            json = null;
            var fields = new Dictionary<string, string>();
            AddPairs(fields, request.Url.Query.TrimStart('?'));
            if (!request.HasEntityBody) return fields;
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
            if (body.TrimStart().StartsWith("{"))
            {
                json = JObject.Parse(body);
            }
            else
            {
                AddPairs(fields, body);
            }
            return fields;
        }

        static void AddPairs(Dictionary<string, string> fields, string text)
        {
            foreach (var pair in text.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = pair.Split(new[] { '=' }, 2);
                fields[Decode(parts[0])] = parts.Length > 1 ? Decode(parts[1]) : "";
            }
        }

        static string Decode(string s)
        {
            return Uri.UnescapeDataString(s.Replace('+', ' '));
        }

        void Serve(string method, string path, Dictionary<string, string> f, JObject json, NameValueCollection headers, HttpListenerResponse response)
        {
            var segments = path.Split('/');
            // Registration codes and their activation page (Fox, Ellezo).
            if (path == "register") { FoxRegister(f, response); return; }
            if (path == "activate") { ActivatePage(f, response); return; }
            if (path == "activate/approve") { ActivateApprove(f, response); return; }
            if (path == "thanks") { Reply(response, 200, Html, Page("Thank you", "<p>Your TV provider account is linked. You can go back to the app.</p>")); return; }
            // Fox sessions.
            if (method == "POST" && path == "sessions/registered") { FoxCreateSession(json, response); return; }
            if (method == "PUT" && segments.Length == 3 && segments[0] == "sessions" && segments[2] == "refresh") { FoxRefreshSession(segments[1], headers["Authorization"], response); return; }
            // Ellezo.
            if (method == "POST" && segments.Length == 4 && segments[0] == "reggie" && segments[3] == "regcode.json") { EllezoRegcode(f, headers["Authorization"], response); return; }
            if (path == "api/v1/tokens/authn.json") { EllezoAuthn(f, headers["Authorization"], response); return; }
            if (path == "api/v1/authorize.json") { EllezoAuthorize(f, headers["Authorization"], response); return; }
            // NortaNor.
            if (method == "POST" && path == "sso/token") { NortaNorToken(f, headers["Authorization"], response); return; }
            if (method == "POST" && path == "sso/validatetoken") { NortaNorValidate(f, response); return; }
            if (path == "DTVLAAccount/1.2/accountstatus") { NortaNorAccountStatus(headers["Authorization"], response); return; }
            // Telroria.
            if (path == "auth/webview") { TelroriaLoginPage(f, response); return; }
            if (path == "auth/webview/login") { TelroriaLogin(f, response); return; }
            // Talvirio.
            if (path == "sso/login") { TalvirioLoginPage(f, response); return; }
            if (path == "sso/login/submit") { TalvirioLogin(f, response); return; }
            if (method == "POST" && path == "api/sso/ssoheartbeat") { TalvirioHeartbeat(json, response); return; }
            if (method == "POST" && path == "api/getentitlement") { TalvirioEntitlement(json, response); return; }
            Reply(response, 404, Json, new JObject { ["error"] = "not_found" });
        }

        // ---- shared -----------------------------------------------------------------------------

        string NewId(int length = 24)
        {
            const string chars = "abcdefghijklmnopqrstuvwxyz0123456789";
            var text = new char[length];
            for (var i = 0; i < text.Length; i++) text[i] = chars[random.Next(chars.Length)];
            return new string(text);
        }

        string NewCode()
        {
            const string chars = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
            var text = new char[7];
            for (var i = 0; i < text.Length; i++) text[i] = chars[random.Next(chars.Length)];
            return new string(text);
        }

        static string Get(Dictionary<string, string> f, string key)
        {
            string value;
            return f.TryGetValue(key, out value) ? value : null;
        }

        bool CheckPassword(string user, string password)
        {
            string known;
            return user != null && accounts.TryGetValue(user, out known) && known == password;
        }

        string IssueAccessToken(string user)
        {
            var token = NewId();
            accessTokens[token] = new Grant { User = user, Expires = DateTime.UtcNow + TokenLifetime };
            return token;
        }

        Grant ValidAccessToken(string token)
        {
            Grant grant;
            return token != null && accessTokens.TryGetValue(token, out grant) && grant.Expires > DateTime.UtcNow ? grant : null;
        }

        static string Bearer(string authorization)
        {
            return authorization != null && authorization.StartsWith("Bearer ") ? authorization.Substring(7).Trim() : null;
        }

        Registration PendingFor(string deviceId)
        {
            return registrations.Values.Where(r => r.DeviceId == deviceId).OrderByDescending(r => r.Expires).FirstOrDefault();
        }

        Registration NewRegistration(string deviceId)
        {
            var registration = new Registration { Code = NewCode(), DeviceId = deviceId, Expires = DateTime.UtcNow + CodeLifetime };
            registrations[registration.Code] = registration;
            LastCode = registration.Code;
            return registration;
        }

        static string Page(string title, string body)
        {
            return "<!DOCTYPE html><html><head><title>" + WebUtility.HtmlEncode(title) + "</title></head><body><h1>" + WebUtility.HtmlEncode(title) + "</h1>" + body + "</body></html>";
        }

        static string Q(string s)
        {
            return Uri.EscapeDataString(s ?? "");
        }

        static void Reply(HttpListenerResponse response, int status, string type, JToken json)
        {
            Reply(response, status, type, json.ToString(Formatting.None));
        }

        static void Reply(HttpListenerResponse response, int status, string type, string text)
        {
            var body = Encoding.UTF8.GetBytes(text);
            response.StatusCode = status;
            response.ContentType = type + "; charset=utf-8";
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
        }

        static void Redirect(HttpListenerResponse response, string location)
        {
            response.StatusCode = 302;
            response.RedirectLocation = location;
            response.ContentLength64 = 0;
        }

        // ---- activation page --------------------------------------------------------------------

        void ActivatePage(Dictionary<string, string> f, HttpListenerResponse response)
        {
            var code = Get(f, "regcode") ?? Get(f, "code");
            var approve = "/activate/approve?regcode=" + Q(code) + "&next=" + Q("/thanks");
            Reply(response, 200, Html, Page("Activate your device",
                "<form method=\"post\" action=\"/activate/approve\"><input type=\"text\" name=\"regcode\" value=\"" + WebUtility.HtmlEncode(code ?? "") + "\"/>" +
                "<input type=\"hidden\" name=\"next\" value=\"/thanks\"/><input type=\"submit\" value=\"Activate\"/></form>" +
                "<a href=\"" + approve + "\">Activate</a>"));
        }

        void ActivateApprove(Dictionary<string, string> f, HttpListenerResponse response)
        {
            var code = Get(f, "regcode") ?? Get(f, "code");
            if (!Approve(code, Get(f, "username") ?? "viewer"))
            {
                Reply(response, 410, Html, Page("Code not valid", "<p>This code is unknown or has expired.</p>"));
                return;
            }
            var next = Get(f, "next");
            if (next != null) Redirect(response, next);
            else Reply(response, 200, Html, Page("Device activated", "<p>You can go back to the app.</p>"));
        }

        // ---- Fox --------------------------------------------------------------------------------

        void FoxRegister(Dictionary<string, string> f, HttpListenerResponse response)
        {
            var deviceId = Get(f, "device_id");
            var redirect = Get(f, "redirect_url");
            if (string.IsNullOrEmpty(redirect))
            {
                Reply(response, 400, Html, Page("Bad request", "<p>redirect_url is needed.</p>"));
                return;
            }
            var registration = PendingFor(deviceId);
            if (registration != null && registration.ApprovedBy != null)
            {
                registrations.Remove(registration.Code);
                response.AppendHeader("Set-Cookie", "access_token=" + IssueAccessToken(registration.ApprovedBy) + "; Path=/");
                Redirect(response, redirect);
                return;
            }
            if (registration == null || registration.Expires < DateTime.UtcNow) registration = NewRegistration(deviceId);
            Reply(response, 200, Html, Page("Link your TV provider",
                "<p>Enter this code on the activation page: <b id=\"code\">" + registration.Code + "</b></p>" +
                "<a href=\"/activate?regcode=" + Q(registration.Code) + "\">Activation page</a>"));
        }

        JObject SessionJson(Session session)
        {
            return new JObject
            {
                ["id"] = session.Id,
                ["type"] = "registered",
                ["user"] = new JObject { ["id"] = session.User },
                ["generated_on"] = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'"),
                ["expires_on"] = session.Expires.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'"),
                ["links"] = new JArray { new JObject { ["rel"] = "refresh", ["method"] = "PUT", ["href"] = "sessions/" + session.Id + "/refresh" } }
            };
        }

        void FoxCreateSession(JObject json, HttpListenerResponse response)
        {
            var token = (string)json?["device"]?["token"];
            var grant = ValidAccessToken(token);
            if (grant == null)
            {
                Reply(response, 401, Json, new JObject { ["error"] = "invalid_token" });
                return;
            }
            if (!Subscribed)
            {
                Reply(response, 403, Json, new JObject { ["error"] = "not_entitled" });
                return;
            }
            var session = new Session { Id = NewId(12), Token = "Bearer " + NewId(), User = grant.User, Expires = DateTime.UtcNow + SessionLifetime };
            sessions[session.Id] = session;
            response.AppendHeader("Authorization", session.Token);
            Reply(response, 201, Json, SessionJson(session));
        }

        void FoxRefreshSession(string id, string authorization, HttpListenerResponse response)
        {
            Session session;
            if (!sessions.TryGetValue(id, out session) || session.Token != authorization || session.Expires < DateTime.UtcNow)
            {
                Reply(response, 401, Json, new JObject { ["error"] = "session_expired" });
                return;
            }
            session.Token = "Bearer " + NewId();
            session.Expires = DateTime.UtcNow + SessionLifetime;
            response.AppendHeader("Authorization", session.Token);
            Reply(response, 200, Json, SessionJson(session));
        }

        // ---- Ellezo -----------------------------------------------------------------------------

        static bool Signed(string authorization)
        {
            return authorization != null && authorization.Contains("requestor_id=") && authorization.Contains("public_key=") && authorization.Contains("signature=");
        }

        void EllezoRegcode(Dictionary<string, string> f, string authorization, HttpListenerResponse response)
        {
            var deviceId = Get(f, "deviceId");
            if (!Signed(authorization) || deviceId == null)
            {
                Reply(response, 401, Json, new JObject { ["status"] = 401, ["message"] = "Unsigned request" });
                return;
            }
            var registration = NewRegistration(deviceId);
            var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            Reply(response, 201, Json, new JObject
            {
                ["id"] = NewId(12), ["code"] = registration.Code, ["requestor"] = Get(f, "requestor") ?? "", ["mvpd"] = "",
                ["generated"] = now, ["expires"] = now + (long)CodeLifetime.TotalSeconds,
                ["info"] = new JObject { ["deviceId"] = deviceId }
            });
        }

        void EllezoAuthn(Dictionary<string, string> f, string authorization, HttpListenerResponse response)
        {
            var registration = Signed(authorization) ? PendingFor(Get(f, "deviceId")) : null;
            if (registration != null && registration.ApprovedBy != null)
            {
                Reply(response, 200, Json, new JObject { ["userId"] = registration.ApprovedBy, ["requestor"] = Get(f, "requestor"), ["expires"] = DateTimeOffset.UtcNow.Add(TokenLifetime).ToUnixTimeMilliseconds().ToString() });
            }
            else if (registration != null && registration.Expires < DateTime.UtcNow)
            {
                Reply(response, 410, Json, new JObject { ["status"] = 410, ["message"] = "Registration code expired" });
            }
            else
            {
                Reply(response, 404, Json, new JObject { ["status"] = 404, ["message"] = "Not authenticated" });
            }
        }

        void EllezoAuthorize(Dictionary<string, string> f, string authorization, HttpListenerResponse response)
        {
            var registration = Signed(authorization) ? PendingFor(Get(f, "deviceId")) : null;
            if (registration == null || registration.ApprovedBy == null)
            {
                Reply(response, 401, Json, new JObject { ["status"] = 401, ["message"] = "Not authenticated" });
            }
            else if (!Subscribed)
            {
                Reply(response, 403, Json, new JObject { ["status"] = 403, ["message"] = "Not authorized for " + Get(f, "resource") });
            }
            else
            {
                Reply(response, 200, Json, new JObject { ["resource"] = Get(f, "resource"), ["requestor"] = Get(f, "requestor"), ["expires"] = DateTimeOffset.UtcNow.Add(TokenLifetime).ToUnixTimeMilliseconds().ToString() });
            }
        }

        // ---- NortaNor ---------------------------------------------------------------------------

        JObject Tokens(string user)
        {
            var refresh = NewId();
            refreshTokens[refresh] = user;
            return new JObject
            {
                ["token_type"] = "bearer", ["expires_in"] = (int)TokenLifetime.TotalSeconds,
                ["refresh_token"] = refresh, ["access_token"] = IssueAccessToken(user)
            };
        }

        void NortaNorToken(Dictionary<string, string> f, string authorization, HttpListenerResponse response)
        {
            if (string.IsNullOrEmpty(authorization))
            {
                Reply(response, 401, Json, new JObject { ["Error"] = "invalid_client" });
                return;
            }
            // Users are named "COUNTRY\user".
            var username = Get(f, "username") ?? "";
            var user = username.Substring(username.IndexOf('\\') + 1);
            switch (Get(f, "grant_type"))
            {
                case "password":
                    if (CheckPassword(user, Get(f, "password"))) Reply(response, 200, Json, Tokens(user));
                    else Reply(response, 401, Json, new JObject { ["Error"] = "invalid_grant", ["error_description"] = "Wrong user name or password" });
                    return;
                case "refresh_token":
                    string owner;
                    var refresh = Get(f, "refresh_token");
                    if (refresh != null && refreshTokens.TryGetValue(refresh, out owner) && owner == user)
                    {
                        refreshTokens.Remove(refresh);
                        Reply(response, 200, Json, Tokens(user));
                    }
                    else
                    {
                        Reply(response, 400, Json, new JObject { ["Error"] = "invalid_grant", ["error_description"] = "Refresh token not valid" });
                    }
                    return;
            }
            Reply(response, 400, Json, new JObject { ["Error"] = "unsupported_grant_type" });
        }

        void NortaNorValidate(Dictionary<string, string> f, HttpListenerResponse response)
        {
            var token = Get(f, "oAuthToken");
            Reply(response, 200, Json, new JObject { ["oAuthToken"] = token, ["isValid"] = ValidAccessToken(token) != null ? "true" : "false" });
        }

        void NortaNorAccountStatus(string authorization, HttpListenerResponse response)
        {
            var grant = ValidAccessToken(Bearer(authorization));
            if (grant == null)
            {
                Reply(response, 401, Json, new JObject { ["Error"] = "invalid_token" });
                return;
            }
            Reply(response, 200, Json, new JObject { ["AccountDetails"] = new JObject { ["accountID"] = grant.User, ["firstName"] = grant.User, ["lastName"] = "", ["status"] = Subscribed ? 100 : 0 } });
        }

        // ---- Telroria ---------------------------------------------------------------------------

        void TelroriaLoginPage(Dictionary<string, string> f, HttpListenerResponse response)
        {
            var schema = Get(f, "schema") ?? "";
            Reply(response, 200, Html, Page("Sign in with your TV provider",
                "<form method=\"post\" action=\"/auth/webview/login\"><input type=\"hidden\" name=\"schema\" value=\"" + WebUtility.HtmlEncode(schema) + "\"/>" +
                "<input type=\"text\" name=\"username\"/><input type=\"password\" name=\"password\"/><input type=\"submit\" value=\"Sign in\"/></form>" +
                "<a href=\"/auth/webview/login?schema=" + Q(schema) + "&cmd=userClose\">Close</a>"));
        }

        void TelroriaLogin(Dictionary<string, string> f, HttpListenerResponse response)
        {
            var schema = Get(f, "schema");
            if (string.IsNullOrEmpty(schema))
            {
                Reply(response, 400, Html, Page("Bad request", "<p>schema is needed.</p>"));
                return;
            }
            var user = Get(f, "username");
            JObject message;
            if (Get(f, "cmd") == "userClose")
            {
                message = new JObject { ["type"] = "userClose", ["cmd"] = "userClose" };
            }
            else if (!CheckPassword(user, Get(f, "password")))
            {
                message = new JObject { ["type"] = "error", ["error"] = "invalid_credentials", ["authenticated"] = false };
            }
            else
            {
                var identity = new JObject { ["name_id"] = user, ["aisuid"] = NewId(12), ["attributes"] = new JObject { ["email"] = user } };
                message = new JObject
                {
                    ["authenticated"] = true, ["passedAuthNStep"] = true, ["passedAuthZStep"] = Subscribed,
                    ["identity_token"] = new JObject { ["_type"] = "identity", ["identity"] = identity, ["platform_id"] = "telroria" },
                    ["authZ_resources"] = new JObject { ["TELRORIA"] = Subscribed, ["TELRORIA2"] = Subscribed, ["CTV"] = Subscribed }
                };
                if (Subscribed)
                {
                    message["type"] = "fullfiled_authenticated";
                    message["authzTokens"] = new JArray { new JObject { ["_type"] = "authz", ["resource"] = "TELRORIA", ["security_token"] = IssueAccessToken(user), ["expires"] = DateTime.UtcNow.Add(TokenLifetime).ToString("o"), ["authorization"] = true } };
                }
                else
                {
                    message["type"] = "fullfiled_authZNo";
                }
            }
            Redirect(response, schema + "://auth?msg=" + Q(message.ToString(Formatting.None)));
        }

        // ---- Talvirio ---------------------------------------------------------------------------

        void TalvirioLoginPage(Dictionary<string, string> f, HttpListenerResponse response)
        {
            var returnUrl = Get(f, "returnurl") ?? "";
            Reply(response, 200, Html, Page("Sign in",
                "<form method=\"post\" action=\"/sso/login/submit\"><input type=\"hidden\" name=\"returnurl\" value=\"" + WebUtility.HtmlEncode(returnUrl) + "\"/>" +
                "<input type=\"text\" name=\"username\"/><input type=\"password\" name=\"password\"/><input type=\"submit\" value=\"Sign in\"/></form>"));
        }

        void TalvirioLogin(Dictionary<string, string> f, HttpListenerResponse response)
        {
            var returnUrl = Get(f, "returnurl");
            var user = Get(f, "username");
            if (string.IsNullOrEmpty(returnUrl) || !CheckPassword(user, Get(f, "password")))
            {
                Reply(response, 401, Html, Page("Sign in failed", "<p>Wrong user name or password.</p>"));
                return;
            }
            var ticket = NewId();
            tickets[ticket] = new Grant { User = user, Expires = DateTime.UtcNow + TicketLifetime };
            Redirect(response, returnUrl + (returnUrl.Contains("?") ? "&" : "?") + "ssoticketid=" + Q(ticket) + "&portaluserid=" + Q(user));
        }

        static JObject Result(int result, string code, JObject more = null)
        {
            var body = more ?? new JObject();
            body["result"] = result;
            body["resultcode"] = code;
            return new JObject { ["siginfo"] = new JObject { ["sig"] = "", ["timestamp"] = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'") }, ["body"] = body };
        }

        static bool HasSignature(JObject json)
        {
            return !string.IsNullOrEmpty((string)json?["siginfo"]?["sig"]) && !string.IsNullOrEmpty((string)json?["siginfo"]?["timestamp"]);
        }

        void TalvirioHeartbeat(JObject json, HttpListenerResponse response)
        {
            if (!HasSignature(json))
            {
                Reply(response, 200, Json, Result(2, "INVALID_SIGNATURE"));
                return;
            }
            Grant ticket;
            var id = (string)json["body"]?["ssoticketid"];
            if (id == null || !tickets.TryGetValue(id, out ticket) || ticket.Expires < DateTime.UtcNow)
            {
                Reply(response, 200, Json, Result(1, "INVALID_TICKET"));
                return;
            }
            ticket.Expires = DateTime.UtcNow + TicketLifetime;
            Reply(response, 200, Json, Result(0, "OK"));
        }

        void TalvirioEntitlement(JObject json, HttpListenerResponse response)
        {
            if (!HasSignature(json))
            {
                Reply(response, 200, Json, Result(2, "INVALID_SIGNATURE"));
                return;
            }
            var user = (string)json["body"]?["portaluserid"];
            if (user == null || !tickets.Values.Any(t => t.User == user && t.Expires > DateTime.UtcNow))
            {
                Reply(response, 200, Json, Result(1, "UNKNOWN_USER"));
                return;
            }
            var assets = new JArray();
            if (Subscribed) assets.Add(new JObject { ["assetid"] = "talvirio-live" });
            Reply(response, 200, Json, Result(0, "OK", new JObject
            {
                ["entitlementattributes"] = new JObject { ["hash"] = Subscribed ? NewId() : "", ["statuscode"] = Subscribed ? "1" : "0", ["statusdescription"] = Subscribed ? "entitled" : "not entitled" },
                ["mappedassetid"] = assets
            }));
        }
    }
}

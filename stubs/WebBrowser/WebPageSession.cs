// Stand-in for the native browser under the web-view plug-ins (UniWebView, CinemaFramework): one
// browsing session with no rendering and no script. A URL in one of the session's added schemes
// is never loaded: it becomes a message, whether asked for, reached by a link, a form or an HTTP
// redirect. An http(s) URL is fetched on a worker thread (at the address NetworkHosts gives its
// host; redirects followed by hand; cookies kept under the page's host in one jar shared by every
// session, as a device's browser does) and reported on the frame loop
// as page-finished with its status code and final URL. The loaded page's links and form fields
// are read from its HTML so that a test can stand for the user's click, typing and submit.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

namespace WebBrowser
{
    public class WebPageSession
    {
        static CookieContainer cookies = new CookieContainer();
        static readonly List<Action> mainThreadQueue = new List<Action>();
        static bool hooked;

        readonly List<string> schemes = new List<string>();
        readonly Action<string> onMessage;
        readonly Action<int, string> onPageFinished;
        int loadNumber;

        public WebPageSession(Action<string> onMessage, Action<int, string> onPageFinished)
        {
            this.onMessage = onMessage;
            this.onPageFinished = onPageFinished;
            Hook();
            Fields = new Dictionary<string, string>();
            Links = new List<string>();
        }

        /// <summary>The URL last asked for (or reached by a link, a form or a redirect).</summary>
        public string Url { get; private set; }

        /// <summary>The HTML of the page last finished, its links (absolute) and its form fields by name.</summary>
        public string Html { get; private set; }
        public List<string> Links { get; private set; }
        public Dictionary<string, string> Fields { get; private set; }
        public string FormAction { get; private set; }
        public bool IsLoading { get; private set; }

        public IList<string> Schemes { get { return schemes; } }

        public void AddScheme(string scheme)
        {
            if (!schemes.Contains(scheme)) schemes.Add(scheme);
        }

        public bool IsAppScheme(string url)
        {
            var colon = url == null ? -1 : url.IndexOf(':');
            return colon > 0 && schemes.Contains(url.Substring(0, colon));
        }

        /// <summary>Loads a URL: an added scheme becomes a message, http(s) is fetched, a local file is read, any other page is blank.</summary>
        public void Load(string url)
        {
            var number = ++loadNumber;
            if (IsAppScheme(url))
            {
                IsLoading = false;
                onMessage(url);
                return;
            }
            Url = url;
            Html = null;
            Links = new List<string>();
            Fields = new Dictionary<string, string>();
            FormAction = null;
            Uri uri;
            if (Uri.TryCreate(url, UriKind.Absolute, out uri) && uri.IsFile && File.Exists(uri.LocalPath))
            {
                // A local page (e.g. one of the app's streaming assets) is read as it is.
                IsLoading = true;
                var html = File.ReadAllText(uri.LocalPath);
                Post(() =>
                {
                    if (number != loadNumber) return;
                    IsLoading = false;
                    Read(html);
                    onPageFinished(200, url);
                });
                return;
            }
            if (uri == null || (uri.Scheme != "http" && uri.Scheme != "https"))
            {
                IsLoading = false;
                return;
            }
            IsLoading = true;
            System.Threading.ThreadPool.QueueUserWorkItem(_ => Fetch(number, uri));
        }

        /// <summary>The user's click on a link (relative URLs are taken from the current page).</summary>
        public void Navigate(string url)
        {
            Uri baseUri;
            Uri target;
            if (Url != null && Uri.TryCreate(Url, UriKind.Absolute, out baseUri) && !IsAppScheme(url) && Uri.TryCreate(baseUri, url, out target))
                url = target.AbsoluteUri;
            Load(url);
        }

        /// <summary>The user's submit of the page's form: a GET of its action with the fields as the query.</summary>
        public void Submit()
        {
            var query = string.Join("&", Fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value ?? "")));
            var action = FormAction ?? Url;
            var queryStart = action.IndexOf('?');
            if (queryStart >= 0) action = action.Substring(0, queryStart);
            Navigate(query.Length == 0 ? action : action + "?" + query);
        }

        /// <summary>Stops the load in progress (its result is dropped) and forgets the page.</summary>
        public void Stop()
        {
            ++loadNumber;
            IsLoading = false;
        }

        public static void ClearCookies()
        {
            cookies = new CookieContainer();
        }

        /// <summary>A cookie's value for a URL (a bare host is taken as http and https), or "".</summary>
        public static string GetCookie(string url, string key)
        {
            if (string.IsNullOrEmpty(url)) return "";
            var candidates = url.Contains("://") ? new[] { url } : new[] { "https://" + url, "http://" + url };
            foreach (var candidate in candidates)
            {
                Uri uri;
                if (!Uri.TryCreate(candidate, UriKind.Absolute, out uri)) continue;
                var cookie = cookies.GetCookies(uri)[key];
                if (cookie != null) return cookie.Value;
            }
            return "";
        }

        /// <summary>Sets a cookie as a page's response would (for a page the tests stand for).</summary>
        public static void SetCookie(string url, string key, string value)
        {
            cookies.Add(new Uri(url), new Cookie(key, value));
        }

        void Fetch(int number, Uri uri)
        {
            int status = 0;
            string html = null;
            string message = null;
            try
            {
                for (int hops = 0; hops < 10; hops++)
                {
                    // The page keeps its own URL (and its cookies their host); the request goes where the hosts table says.
                    var request = (HttpWebRequest)WebRequest.Create(NetworkHosts.Resolve(uri.AbsoluteUri));
                    request.AllowAutoRedirect = false;
                    request.Timeout = 10000;
                    var cookieHeader = cookies.GetCookieHeader(uri);
                    if (cookieHeader.Length > 0) request.Headers[HttpRequestHeader.Cookie] = cookieHeader;
                    HttpWebResponse response;
                    try { response = (HttpWebResponse)request.GetResponse(); }
                    catch (WebException e) when (e.Response is HttpWebResponse) { response = (HttpWebResponse)e.Response; }
                    using (response)
                    {
                        status = (int)response.StatusCode;
                        var setCookie = response.Headers[HttpResponseHeader.SetCookie];
                        if (!string.IsNullOrEmpty(setCookie)) cookies.SetCookies(uri, setCookie);
                        var location = response.Headers["Location"];
                        if (status >= 300 && status < 400 && !string.IsNullOrEmpty(location))
                        {
                            if (IsAppScheme(location)) { message = location; break; }
                            uri = new Uri(uri, location);
                            continue;
                        }
                        using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8)) html = reader.ReadToEnd();
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning("[WebPageSession] " + uri + ": " + e.Message);
                Post(() => { if (number == loadNumber) IsLoading = false; });
                return;
            }
            var finalUrl = uri.AbsoluteUri;
            Post(() =>
            {
                if (number != loadNumber) return;
                IsLoading = false;
                if (message != null)
                {
                    onMessage(message);
                    return;
                }
                Url = finalUrl;
                Read(html ?? "");
                onPageFinished(status, finalUrl);
            });
        }

        void Read(string html)
        {
            Html = html;
            var baseUri = new Uri(Url);
            Links = Regex.Matches(html, "<a\\b[^>]*\\bhref\\s*=\\s*[\"']([^\"']*)[\"']", RegexOptions.IgnoreCase)
                .Cast<Match>()
                .Select(m => WebUtility.HtmlDecode(m.Groups[1].Value))
                .Select(href => IsAppScheme(href) || href.Contains("://") ? href : new Uri(baseUri, href).AbsoluteUri)
                .ToList();
            Fields = new Dictionary<string, string>();
            foreach (Match input in Regex.Matches(html, "<input\\b[^>]*>", RegexOptions.IgnoreCase))
            {
                var name = Attribute(input.Value, "name");
                if (name != null) Fields[name] = Attribute(input.Value, "value") ?? "";
            }
            var form = Regex.Match(html, "<form\\b[^>]*>", RegexOptions.IgnoreCase);
            var action = form.Success ? Attribute(form.Value, "action") : null;
            FormAction = action == null ? null : IsAppScheme(action) || action.Contains("://") ? action : new Uri(baseUri, action).AbsoluteUri;
        }

        static string Attribute(string tag, string name)
        {
            var m = Regex.Match(tag, "\\b" + name + "\\s*=\\s*[\"']([^\"']*)[\"']", RegexOptions.IgnoreCase);
            return m.Success ? WebUtility.HtmlDecode(m.Groups[1].Value) : null;
        }

        static void Post(Action action)
        {
            lock (mainThreadQueue) mainThreadQueue.Add(action);
        }

        static void Hook()
        {
            if (hooked) return;
            hooked = true;
            EngineLoop.AfterUpdate += () =>
            {
                List<Action> due;
                lock (mainThreadQueue)
                {
                    due = mainThreadQueue.ToList();
                    mainThreadQueue.Clear();
                }
                foreach (var action in due) action();
            };
            EngineLoop.ResetHooks += () =>
            {
                lock (mainThreadQueue) mainThreadQueue.Clear();
                ClearCookies();
            };
        }
    }
}

// A local stand-in for the app's own backend (the server the settings' serverUrl names): a general
// file server over a data folder, on System.Net.HttpListener. A GET maps the URL path to a file
// (path, path.json or path/index.json), replaces "{server}" in text files with this server's base
// URL, and when the query has page or page_size, slices a page document's "results" list into
// {count, next, previous, results}; a filter in the query (key=value) answers from path/key/value
// when the data holds that document. POST, PUT and PATCH keep the body in memory for that path,
// where later GETs find it (a form body is kept as a JSON object); DELETE hides the path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TaldeVik.Backend
{
    public partial class BackendServer : IDisposable
    {
        public const string DefaultPrefix = "http://127.0.0.1:5080/";
        const string Placeholder = "{server}";
        const string Json = "application/json";

        const string Playlist = "application/vnd.apple.mpegurl";

        static readonly Dictionary<string, string> Types = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { ".json", Json }, { ".html", "text/html" }, { ".csv", "text/csv" }, { ".txt", "text/plain" },
            { ".m3u8", Playlist }, { ".png", "image/png" }, { ".jpg", "image/jpeg" }
        };

        class Document
        {
            public byte[] Body;
            public string ContentType;
        }

        /// <summary>What was POSTed, PUT or PATCHed, by path; null marks a DELETEd path.</summary>
        readonly Dictionary<string, Document> kept = new Dictionary<string, Document>();
        HttpListener listener;
        string dataDir;

        public string Prefix { get; private set; }

        public void Start(string prefix, string dataDir)
        {
            this.dataDir = Path.GetFullPath(dataDir);
            Prefix = prefix;
            listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            listener.BeginGetContext(OnContext, listener);
        }

        public void Stop()
        {
            if (listener == null)
            {
                return;
            }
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
            Count(context.Request);
            try
            {
                Serve(context.Request, context.Response);
            }
            catch (Exception e)
            {
                Reply(context.Response, 500, "text/plain", Encoding.UTF8.GetBytes(e.Message));
            }
        }

        void Serve(HttpListenerRequest request, HttpListenerResponse response)
        {
            var segments = Uri.UnescapeDataString(request.Url.AbsolutePath).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (segments.Any(s => s == ".." || s.Contains('\\')))
            {
                Reply(response, 400, Json, Detail("Bad path."));
                return;
            }
            var key = string.Join("/", segments);
            if (ServeSocial(request, response, key))
            {
                return;
            }
            if (AccountTokens(request, response, segments))
            {
                return;
            }
            switch (request.HttpMethod)
            {
                case "GET":
                    Get(request, response, key);
                    break;
                case "POST":
                case "PUT":
                case "PATCH":
                    if (DeviceSignIn(request, response, segments)) break;
                    Keep(request, response, key);
                    break;
                case "DELETE":
                    lock (kept)
                    {
                        kept[key] = null;
                    }
                    Reply(response, 204, null, new byte[0]);
                    break;
                default:
                    Reply(response, 405, Json, Detail("Method not allowed."));
                    break;
            }
        }

        void Get(HttpListenerRequest request, HttpListenerResponse response, string key)
        {
            var document = Filtered(key, request.Url) ?? Find(key);
            var body = document == null ? null : document.Body;
            if (document != null && IsText(document.ContentType))
            {
                var text = Encoding.UTF8.GetString(body).Replace(Placeholder, request.Url.GetLeftPart(UriPartial.Authority));
                text = document.ContentType == Json ? Page(text, request.Url) : text;
                body = text == null ? null : Encoding.UTF8.GetBytes(text);
            }
            if (body == null)
            {
                Reply(response, 404, Json, Detail("Not found."));
                return;
            }
            using (var md5 = MD5.Create())
            {
                response.AddHeader("ETag", "\"" + BitConverter.ToString(md5.ComputeHash(body)).Replace("-", "").ToLowerInvariant() + "\"");
            }
            Reply(response, 200, document.ContentType, body);
        }

        /// <summary>
        /// A query filter's own document: for a pair of the query other than page and page_size, the one
        /// found at path/key/value (e.g. clips?category=goals at clips/category/goals); null when there is none.
        /// </summary>
        Document Filtered(string key, Uri url)
        {
            return Query(url)
                .Where(p => p.Key != "page" && p.Key != "page_size")
                .Where(p => IsPlainSegment(p.Key) && IsPlainSegment(p.Value))
                .Select(p => Find((key.Length == 0 ? "" : key + "/") + p.Key + "/" + p.Value))
                .FirstOrDefault(document => document != null);
        }

        static bool IsPlainSegment(string segment)
        {
            return segment.Length > 0 && segment != "." && segment != ".." && segment.IndexOfAny(new[] { '/', '\\' }) < 0;
        }

        /// <summary>The kept document for the path, else the file it names under the data folder.</summary>
        Document Find(string key)
        {
            lock (kept)
            {
                Document document;
                if (kept.TryGetValue(key, out document))
                {
                    return document;
                }
            }
            var candidates = key.Length == 0 ? new[] { "index.json" } : new[] { key, key + ".json", key + "/index.json" };
            foreach (var candidate in candidates)
            {
                var file = Path.Combine(dataDir, candidate.Replace('/', Path.DirectorySeparatorChar));
                if (File.Exists(file))
                {
                    string type;
                    Types.TryGetValue(Path.GetExtension(file), out type);
                    return new Document { Body = File.ReadAllBytes(file), ContentType = type ?? "application/octet-stream" };
                }
            }
            return null;
        }

        void Keep(HttpListenerRequest request, HttpListenerResponse response, string key)
        {
            byte[] body;
            using (var memory = new MemoryStream())
            {
                request.InputStream.CopyTo(memory);
                body = memory.ToArray();
            }
            var type = (request.ContentType ?? "application/octet-stream").Split(';')[0].Trim().ToLowerInvariant();
            if (type == "application/x-www-form-urlencoded")
            {
                body = Encoding.UTF8.GetBytes(FormToJson(Encoding.UTF8.GetString(body)).ToString(Formatting.None));
                type = Json;
            }
            Document document;
            lock (kept)
            {
                var old = request.HttpMethod == "PATCH" && type == Json ? Find(key) : null;
                var merged = old != null && old.ContentType == Json ? Merge(old.Body, body) : null;
                document = new Document { Body = merged ?? body, ContentType = type };
                kept[key] = document;
            }
            Reply(response, request.HttpMethod == "POST" ? 201 : 200, type, document.Body);
        }

        /// <summary>Slices a page document's results when the query asks for a page; null for a page past the end.</summary>
        static string Page(string json, Uri url)
        {
            var query = Query(url);
            if (!query.ContainsKey("page") && !query.ContainsKey("page_size"))
            {
                return json;
            }
            var page = JToken.Parse(json) as JObject;
            var results = page == null ? null : page["results"] as JArray;
            if (results == null)
            {
                return json;
            }
            int size, number;
            if (!query.ContainsKey("page_size") || !int.TryParse(query["page_size"], out size) || size < 1)
            {
                size = Math.Max(results.Count, 1);
            }
            if (!query.ContainsKey("page") || !int.TryParse(query["page"], out number))
            {
                number = 1;
            }
            var first = (number - 1) * size;
            if (number < 1 || (number > 1 && first >= results.Count))
            {
                return null;
            }
            page["count"] = results.Count;
            page["next"] = first + size < results.Count ? PageUrl(url, query, number + 1) : null;
            page["previous"] = number > 1 ? PageUrl(url, query, number - 1) : null;
            page["results"] = new JArray(results.Skip(first).Take(size));
            return page.ToString(Formatting.None);
        }

        static string PageUrl(Uri url, Dictionary<string, string> query, int number)
        {
            var pairs = query.Where(p => p.Key != "page").Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value));
            var builder = new UriBuilder(url) { Query = string.Join("&", pairs.Concat(new[] { "page=" + number })) };
            return builder.Uri.AbsoluteUri;
        }

        static Dictionary<string, string> Query(Uri url)
        {
            var query = new Dictionary<string, string>();
            foreach (var pair in url.Query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = pair.Split(new[] { '=' }, 2);
                query[Uri.UnescapeDataString(parts[0].Replace('+', ' '))] = parts.Length > 1 ? Uri.UnescapeDataString(parts[1].Replace('+', ' ')) : string.Empty;
            }
            return query;
        }

        static JObject FormToJson(string form)
        {
            var json = new JObject();
            foreach (var pair in Query(new Uri("http://form/?" + form)))
            {
                json[pair.Key] = pair.Value;
            }
            return json;
        }

        static byte[] Merge(byte[] old, byte[] patch)
        {
            var target = JToken.Parse(Encoding.UTF8.GetString(old)) as JObject;
            var changes = JToken.Parse(Encoding.UTF8.GetString(patch)) as JObject;
            if (target == null || changes == null)
            {
                return null;
            }
            target.Merge(changes);
            return Encoding.UTF8.GetBytes(target.ToString(Formatting.None));
        }

        static bool IsText(string contentType)
        {
            return contentType == Json || contentType == Playlist || contentType.StartsWith("text/");
        }

        static byte[] Detail(string message)
        {
            return Encoding.UTF8.GetBytes(new JObject { { "detail", message } }.ToString(Formatting.None));
        }

        static void Reply(HttpListenerResponse response, int status, string contentType, byte[] body)
        {
            try
            {
                response.StatusCode = status;
                if (contentType != null)
                {
                    response.ContentType = contentType == Json ? Json + "; charset=utf-8" : contentType;
                }
                response.ContentLength64 = body.Length;
                response.OutputStream.Write(body, 0, body.Length);
                response.Close();
            }
            catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is IOException)
            {
                response.Abort();
            }
        }
    }
}

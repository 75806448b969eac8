// Stand-ins for UnityEngine.WWW and WWWForm, and the transfer they and UnityWebRequest share:
// real HTTP through HttpWebRequest, or a read of the file a local path or file:// URL names.
// A transfer is done by the time its constructor (WWW) or Send (UnityWebRequest) returns.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    /// <summary>What a transfer brought back (not a Unity API).</summary>
    internal sealed class HttpResult
    {
        public long status;
        public string statusLine;
        public byte[] body = new byte[0];
        public readonly Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>Set when no HTTP answer came (refused connection, missing file, …).</summary>
        public string networkError;

        public string httpError
        {
            get { return status >= 400 ? status + " " + statusLine.Split(new[] { ' ' }, 3).Last() : null; }
        }
    }

    internal static class Http
    {
        const int TimeoutMs = 30000;

        /// <summary>The file a local path or file:// URL names, or null for a web URL.</summary>
        static string LocalPath(string url)
        {
            Uri uri;
            if (Uri.TryCreate(url, UriKind.Absolute, out uri))
            {
                if (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps) return null;
                if (uri.IsFile) return uri.LocalPath;
            }
            return url;
        }

        public static HttpResult Send(string method, string url, byte[] body, IDictionary<string, string> headers)
        {
            var result = new HttpResult();
            try
            {
                var path = LocalPath(url);
                if (path != null)
                {
                    if (!File.Exists(path))
                    {
                        result.networkError = "Couldn't open file " + path;
                        return result;
                    }
                    result.body = File.ReadAllBytes(path);
                    result.status = 200;
                    result.statusLine = "HTTP/1.1 200 OK";
                    return result;
                }
                var request = (HttpWebRequest)WebRequest.Create(NetworkHosts.Resolve(url));
                request.Method = method;
                request.Timeout = request.ReadWriteTimeout = TimeoutMs;
                if (headers != null)
                {
                    foreach (var h in headers) SetHeader(request, h.Key, h.Value);
                }
                if (body != null && method != "GET")
                {
                    if (request.ContentType == null) request.ContentType = "application/x-www-form-urlencoded";
                    request.ContentLength = body.Length;
                    using (var stream = request.GetRequestStream()) stream.Write(body, 0, body.Length);
                }
                HttpWebResponse response;
                try
                {
                    response = (HttpWebResponse)request.GetResponse();
                }
                catch (WebException e) when (e.Response is HttpWebResponse)
                {
                    response = (HttpWebResponse)e.Response;
                }
                using (response)
                using (var stream = response.GetResponseStream())
                using (var memory = new MemoryStream())
                {
                    result.status = (int)response.StatusCode;
                    result.statusLine = "HTTP/" + response.ProtocolVersion + " " + result.status + " " + response.StatusDescription;
                    foreach (var key in response.Headers.AllKeys) result.headers[key] = response.Headers[key];
                    stream.CopyTo(memory);
                    result.body = memory.ToArray();
                }
            }
            catch (Exception e)
            {
                result.networkError = e.Message;
            }
            return result;
        }

        static void SetHeader(HttpWebRequest request, string name, string value)
        {
            switch (name.ToLowerInvariant())
            {
                case "content-type": request.ContentType = value; break;
                case "accept": request.Accept = value; break;
                case "user-agent": request.UserAgent = value; break;
                case "referer": request.Referer = value; break;
                case "content-length":
                case "host":
                case "connection":
                    break;
                default: request.Headers[name] = value; break;
            }
        }
    }

    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        }

        /// <summary>The fields, URL-encoded as a form body.</summary>
        public byte[] data
        {
            get { return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => WWW.EscapeURL(f.Key) + "=" + WWW.EscapeURL(f.Value)))); }
        }

        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly HttpResult result;
        Texture2D loadedTexture;

        public WWW(string url) : this(url, (byte[])null, null)
        {
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            result = Http.Send(postData == null ? "GET" : "POST", url, postData, headers);
        }

        /// <summary>Fetches an asset bundle (no cache is kept here).</summary>
        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            return new WWW(url);
        }

        internal static string BundleName(string url)
        {
            var path = url.Split('?')[0].TrimEnd('/');
            return path.Substring(path.LastIndexOfAny(new[] { '/', '\\' }) + 1);
        }

        public string url { get; private set; }
        public bool isDone { get { return true; } }
        public float progress { get { return 1f; } }
        public override bool keepWaiting { get { return false; } }
        public byte[] bytes { get { return result.body; } }
        public string text { get { return Encoding.UTF8.GetString(result.body); } }
        AssetBundle bundle;

        public AssetBundle assetBundle
        {
            get { return error != null ? null : bundle ?? (bundle = new AssetBundle(BundleName(url))); }
        }

        /// <summary>Null on success; else the reason no answer came, or the HTTP status and its description.</summary>
        public string error
        {
            get { return result.networkError ?? result.httpError; }
        }

        /// <summary>The answer's headers (names in any case) and "STATUS" with the status line.</summary>
        public Dictionary<string, string> responseHeaders
        {
            get
            {
                var headers = new Dictionary<string, string>(result.headers, StringComparer.OrdinalIgnoreCase);
                if (result.statusLine != null) headers["STATUS"] = result.statusLine;
                return headers;
            }
        }

        public Texture2D texture
        {
            get { return textureNonReadable; }
        }

        public Texture2D textureNonReadable
        {
            get
            {
                if (loadedTexture == null)
                {
                    loadedTexture = new Texture2D(2, 2);
                    LoadImageIntoTexture(loadedTexture);
                }
                return loadedTexture;
            }
        }

        public void LoadImageIntoTexture(Texture2D tex)
        {
            tex.LoadImage(result.body);
        }

        public void Dispose()
        {
        }

        /// <summary>Decodes a form-URL-encoded s ('+' and %xx).</summary>
        public static string UnEscapeURL(string s)
        {
            return s == null ? null : WebUtility.UrlDecode(s);
        }

        /// <summary>Form-URL-encodes s, lower-case hex as Unity writes it.</summary>
        public static string EscapeURL(string s)
        {
            if (s == null) return null;
            return Regex.Replace(WebUtility.UrlEncode(s), "%[0-9A-F]{2}", m => m.Value.ToLowerInvariant());
        }
    }

    public class AssetBundle : Object
    {
        internal AssetBundle(string name)
        {
            this.name = name;
        }

        /// <summary>Answers with the asset the Host registered (EngineLoop.Assets) under the asset's name or "bundle/asset".</summary>
        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            var request = new AssetBundleRequest();
            Object asset;
            if ((EngineLoop.Assets.TryGetValue(this.name + "/" + name, out asset) || EngineLoop.Assets.TryGetValue(name, out asset)) && type.IsInstanceOfType(asset))
            {
                request.asset = asset;
            }
            request.Complete();
            return request;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
        }
    }

    public class AssetBundleRequest : ResourceRequest
    {
    }

    public static class Caching
    {
        public static bool ready { get { return true; } }

        public static bool ClearCache()
        {
            return true;
        }
    }
}

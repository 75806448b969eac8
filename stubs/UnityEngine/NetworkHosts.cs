// Not a Unity API: the stand-in network's own name table, as a device's hosts file. A host named here
// is reached at the base URL it maps to (scheme, address and port), for every transfer of WWW,
// UnityWebRequest and the web-view stand-in. The table starts from hosts.json beside the program
// (stubs/UnityEngine/hosts.json: the fixed hosts of the providers' sign-in code, pointed at the
// sign-in stand-in on 127.0.0.1:5081). Hosts not named go out as they are.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class NetworkHosts
    {
        /// <summary>Host name → base URL, e.g. "www.streamportal.example" → "http://127.0.0.1:5081".</summary>
        public static readonly Dictionary<string, string> Map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        static NetworkHosts()
        {
            var file = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "hosts.json");
            if (!System.IO.File.Exists(file)) return;
            var table = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(System.IO.File.ReadAllText(file));
            foreach (var entry in table) Map[entry.Key] = entry.Value;
        }

        /// <summary>The URL to reach: the same path and query on the mapped base when the host is mapped.</summary>
        public static string Resolve(string url)
        {
            Uri uri;
            string target;
            if (url == null || !Uri.TryCreate(url, UriKind.Absolute, out uri) || !Map.TryGetValue(uri.Host, out target))
            {
                return url;
            }
            var builder = new UriBuilder(target) { Path = uri.AbsolutePath, Query = uri.Query.TrimStart('?') };
            return builder.Uri.AbsoluteUri;
        }
    }
}

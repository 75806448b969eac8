/*
 * Appends a query parameter to a URI. The existing query is parsed into a NameValueCollection, the
 * new pair is added, every pair is re-encoded with ToQueryString, and UriBuilder rebuilds the
 * address. Keys and values are unescaped when parsed and escaped again on output.
 */
using System;
using System.Collections.Specialized;
using System.Text;
using System.Text.RegularExpressions;

namespace TaldeVik.Core.Extension
{
    public static class UriExtensions
    {
        /// <summary>
        /// Adds a single parameter to a URL dynamically
        /// </summary>
        public static Uri AddParameter(this Uri url, string paramName, string paramValue)
        {
            var uriBuilder = new UriBuilder(url);
            var query = ParseQueryString(uriBuilder.Query);
            // Add on an existing key keeps the old value as well, so adding "a"="2" to "?a=1"
            // yields "a=1&a=2" rather than replacing it.
            query.Add(paramName, paramValue);
            uriBuilder.Query = query.ToQueryString();
            return uriBuilder.Uri;
        }

        /// <summary>
        /// C# doesn't have an equivalent to JS' search params.  This method parses URL encoded itesm
        /// </summary>
        static NameValueCollection ParseQueryString(string query)
        {
            var nvc = new NameValueCollection();
            if (query.Length > 0 && query[0] == '?')
            {
                query = query.Substring(1);
            }
            // An empty query splits into one empty string, which becomes an empty key;
            // ToQueryString later drops it.
            string[] parameters = Regex.Split(query, "&");
            foreach (string parameter in parameters)
            {
                // Splitting at most once keeps later '=' signs in the value, so "a=b=c" gives key
                // "a" and value "b=c".
                string[] parts = parameter.Split(new[] { '=' }, 2);
                if (parts.Length == 2)
                {
                    nvc.Add(Uri.UnescapeDataString(parts[0]), Uri.UnescapeDataString(parts[1]));
                }
                else
                {
                    nvc.Add(Uri.UnescapeDataString(parts[0]), string.Empty);
                }
            }
            return nvc;
        }
        
        /// <summary>
        /// Converts a dictionary to url encoded key value pairs
        /// </summary>
        public static string ToQueryString(this NameValueCollection nvc)
        {
            var sb = new StringBuilder();

            foreach (string key in nvc.Keys)
            {
                if (string.IsNullOrEmpty(key)) continue;

                string[] values = nvc.GetValues(key);
                if (values == null) continue;

                foreach (string value in values)
                {
                    // The separator goes only before the second and later pairs.
                    sb.Append(sb.Length == 0 ? "" : "&");
                    sb.AppendFormat("{0}={1}", Uri.EscapeDataString(key), Uri.EscapeDataString(value));
                }
            }

            return sb.ToString();
        }
    }
}

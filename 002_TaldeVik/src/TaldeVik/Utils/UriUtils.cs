/*
 * URI helpers: ParseUriQueriesToDictionary reads the name/value pairs of a URI's query and
 * fragment, e.g. the access_token of a sign-in redirect; GetQueryFromDictionary writes pairs as a
 * query string.
 */
using System;
using System.Collections.Generic;

namespace TaldeVik.Utils
{
    public static class UriUtils
    {
        public static Dictionary<string, string> ParseUriQueriesToDictionary(Uri uri)
        {
            var result = new Dictionary<string, string>();
            if (uri == null)
                return result;

            var query = uri.Query.TrimStart('?') + "&" + uri.Fragment.TrimStart('#');
            foreach (var pair in query.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = pair.Split(new[] { '=' }, 2);
                var key = Uri.UnescapeDataString(parts[0]);
                result[key] = parts.Length > 1 ? Uri.UnescapeDataString(parts[1].Replace('+', ' ')) : string.Empty;
            }
            return result;
        }

        public static string GetQueryFromDictionary(Dictionary<string, string> parameters)
        {
            var pairs = new List<string>();
            foreach (var pair in parameters)
            {
                pairs.Add(Uri.EscapeDataString(pair.Key) + "=" + Uri.EscapeDataString(pair.Value ?? string.Empty));
            }
            return string.Join("&", pairs);
        }
    }
}

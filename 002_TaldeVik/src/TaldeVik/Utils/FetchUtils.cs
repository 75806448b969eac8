/*
 * Fetches a JSON document over HTTP and parses it into T. The request goes out on Subscribe;
 * HTTP failures arrive as UniRx.WWWErrorException, so callers can retry them.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UniRx;

namespace TaldeVik.Utils
{
    public static class FetchUtils<T>
    {
        public static IObservable<T> Fetch(string url, Dictionary<string, string> headers = null)
        {
            return ObservableWWW.Get(url, headers)
                                .Select(json => JsonConvert.DeserializeObject<T>(json));
        }
    }
}

// The backend stand-in's count of the requests it was sent, by URL path (not a feature of the app's
// backend): lets a test see whether the app fetched a resource again or took it from its own cache.
using System.Collections.Generic;
using System.Net;

namespace TaldeVik.Backend
{
    public partial class BackendServer
    {
        readonly Dictionary<string, int> requestCounts = new Dictionary<string, int>();

        /// <summary>How many requests were sent for the path (e.g. "/images/blank.png"), whatever their query.</summary>
        public int Requests(string path)
        {
            lock (requestCounts)
            {
                int count;
                return requestCounts.TryGetValue(path, out count) ? count : 0;
            }
        }

        void Count(HttpListenerRequest request)
        {
            lock (requestCounts)
            {
                int count;
                requestCounts.TryGetValue(request.Url.AbsolutePath, out count);
                requestCounts[request.Url.AbsolutePath] = count + 1;
            }
        }
    }
}

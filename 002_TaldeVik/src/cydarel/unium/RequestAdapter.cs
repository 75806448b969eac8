/*
 * One request to the debug server as a route handler sees it: the URL's path and query, and the
 * answer the handler gives (a JSON reply or a rejection with an HTTP code). The server's thread
 * waits on Completed while a game-thread handler runs.
 */
using System.Threading;
using cydarel.proto.http;

namespace cydarel.unium
{
    public class RequestAdapter
    {
        public string Path;
        public string Query;
        public ResponseCode Code = ResponseCode.OK;
        public string Body;
        public readonly ManualResetEvent Completed = new ManualResetEvent(false);

        public void Reply(string json)
        {
            Body = json;
            Completed.Set();
        }

        public void Reject(ResponseCode code)
        {
            Code = code;
            Body = "{\"error\":" + (int)code + "}";
            Completed.Set();
        }
    }
}

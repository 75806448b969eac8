/*
 * One path of the debug server: the handler that answers it, whether only the exact path matches
 * and whether the handler must run on the game thread (the default: handlers read the scene) or
 * may answer at once on the server's thread.
 */
namespace cydarel.unium
{
    public class Route
    {
        public delegate void RouteHandler(RequestAdapter req, string path);

        public string Path;
        public RouteHandler Handler;
        public bool ExactMatch;
        public bool DispatchOnGameThread = true;
    }
}

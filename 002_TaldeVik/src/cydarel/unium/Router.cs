/*
 * Maps a request URL to the registered route with the longest matching path, or to Otherwise when
 * none matches. Adding a route marks the list unsorted, and the next Find sorts it longest path
 * first, so more specific paths are tried before shorter ones.
 */
using System;
using System.Collections.Generic;

namespace cydarel.unium
{
  public class Router
  {
    private List<Route> mRoutes = new List<Route>();
    public Route Otherwise;
    private bool mSorted;

    public Router()
    {
    }

    public Route Find(string url)
    {
      if (!mSorted)
      {
        mRoutes.Sort((a, b) => b.Path.Length - a.Path.Length);
        mSorted = true;
      }
      foreach (Route route in mRoutes)
      {
        string path = route.Path;
        if (url.Length < path.Length) continue;
        if (route.ExactMatch || url.Length == path.Length)
        {
          if (url == route.Path)
            return route;
          continue;
        }
        // A prefix only counts at a '/' or '.' boundary: route "/about" matches "/about/x" and
        // "/about.json" but not "/aboutus".
        char c = url[route.Path.Length];
        if (c != '/' && c != '.')
          continue;
        if (url.StartsWith(route.Path))
          return route;
      }
      return Otherwise;
    }

    public Route Add(string path, Route.RouteHandler handler)
    {
      Route route = new Route() { Path = path, Handler = handler };
      mRoutes.Add(route);
      mSorted = false;
      return route;
    }

    public Route AddImmediate(string path, Route.RouteHandler handler)
    {
      Route route = Add(path, handler);
      route.DispatchOnGameThread = false;
      return route;
    }

    public void Remove(string path)
    {
      mRoutes.RemoveAll(route => route.Path == path);
    }
  }
}

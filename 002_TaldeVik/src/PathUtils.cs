/*
 * Turns a content path from the data into something a loader can open: web addresses stay as
 * they are, other paths are taken relative to the streaming assets folder (a rooted file path
 * stays as it is for ConvertContentPathToAbsolute).
 */
using System.IO;
using UnityEngine;

public static class PathUtils
{
    public static string GetContentUriFromPath(string path)
    {
        if (path == null)
        {
            return null;
        }

        if (path.StartsWith("http://") || path.StartsWith("https://"))
        {
            return path;
        }

        return Path.Combine(Application.streamingAssetsPath, path);
    }

    public static bool IsPathUrl(string path)
    {
        return path != null && (path.StartsWith("http://") || path.StartsWith("https://"));
    }

    public static string ConvertContentPathToAbsolute(string path)
    {
        if (path == null)
        {
            return null;
        }

        return Path.IsPathRooted(path) ? path : Path.Combine(Application.streamingAssetsPath, path);
    }
}

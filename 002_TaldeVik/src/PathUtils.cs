/*
 * Turns a content path from the data into something a loader can open: web addresses stay as
 * they are, other paths are taken relative to the streaming assets folder.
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
}

// Stand-in for UniWebView's UniWebViewHelper: the URL of a file in the app's streaming assets folder
// (the local pages a web view loads, e.g. NortaNor's login form).
using System;
using System.IO;
using UnityEngine;

public static class UniWebViewHelper
{
    public static string StreamingAssetURLForPath(string path)
    {
        return new Uri(Path.Combine(Application.streamingAssetsPath, path)).AbsoluteUri;
    }
}

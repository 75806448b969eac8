// Stand-in for the CinemaFramework web view plug-in (a native browser drawn into a texture): there is
// no native browser here, so it never reports ready; it keeps the page asked for and the URL schemes
// added, and a load of a URL in an added scheme is reported back as a message, as a redirect is.
using System;
using System.Collections.Generic;
using UnityEngine;

public class CinemaFramework
{
    static readonly CinemaFramework instance = new CinemaFramework();

    readonly List<string> schemes = new List<string>();

    public static CinemaFramework Instance { get { return instance; } }

    public event Action<string> ReceivedMessageCallback;
    public event Action<string> ReceivedOnFinishedPage;
    public event Action<string> OpenKeyboardCallback;
    public event Action CloseKeyboardCallback;
    public event Action GoBackCallback;

    /// <summary>The page last asked for.</summary>
    public string CurrentUrl { get; private set; }

    /// <summary>The text last pushed to the page's focused field.</summary>
    public string KeyboardText { get; private set; }

    public bool IsReady()
    {
        return false;
    }

    public Texture GetTexture()
    {
        return null;
    }

    public void AddUrlScheme(string scheme)
    {
        if (!schemes.Contains(scheme)) schemes.Add(scheme);
    }

    public void LoadUrl(string url)
    {
        CurrentUrl = url;
        var colon = url == null ? -1 : url.IndexOf(':');
        var handler = ReceivedMessageCallback;
        if (colon > 0 && schemes.Contains(url.Substring(0, colon)) && handler != null) handler(url);
    }

    public void CloseKeyboard(bool submit)
    {
    }

    public void GoBack()
    {
    }

    public void SendHoverEnter(long time, Vector2 position) { }
    public void SendHoverExit(long time, Vector2 position) { }
    public void SendHoverMove(long time, Vector2 position) { }
    public void SendTouchDown(long time, Vector2 position) { }
    public void SendTouchMove(long downTime, long time, Vector2 downPosition, Vector2 position) { }
    public void SendTouchUp(long downTime, long time, Vector2 downPosition, Vector2 position) { }
    public void SendSwipe(long downTime, long time, Vector2 downPosition, Vector2 position, Vector2 delta) { }
    public void SendBack(long time) { }
}

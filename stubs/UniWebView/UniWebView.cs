// Stand-in for UniWebView (a native browser laid over the screen): no browser exists here, so no page
// is drawn and none finishes loading. The view keeps the URL it is asked to load, its frame and the
// URL schemes added; a load of a URL in an added scheme comes back as a message, as a redirect to it
// does. Show and Hide call their completion after the transition time; no cookie is ever set.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public enum UniWebViewTransitionEdge
{
    None = 0,
    Top,
    Left,
    Bottom,
    Right
}

public struct UniWebViewMessage
{
    public UniWebViewMessage(string rawMessage) : this()
    {
        RawMessage = rawMessage;
        var colon = rawMessage.IndexOf("://", StringComparison.Ordinal);
        Scheme = colon < 0 ? "" : rawMessage.Substring(0, colon);
        var rest = colon < 0 ? rawMessage : rawMessage.Substring(colon + 3);
        var query = rest.IndexOf('?');
        Path = Uri.UnescapeDataString(query < 0 ? rest : rest.Substring(0, query));
        Args = new Dictionary<string, string>();
        if (query < 0) return;
        foreach (var pair in rest.Substring(query + 1).Split('&'))
        {
            var eq = pair.IndexOf('=');
            if (pair.Length == 0) continue;
            Args[Uri.UnescapeDataString(eq < 0 ? pair : pair.Substring(0, eq))] = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1));
        }
    }

    public string RawMessage { get; private set; }
    public string Scheme { get; private set; }
    public string Path { get; private set; }
    public Dictionary<string, string> Args { get; private set; }
}

public class UniWebView : MonoBehaviour
{
    public delegate void MessageReceivedDelegate(UniWebView webView, UniWebViewMessage message);
    public delegate void PageFinishedDelegate(UniWebView webView, int statusCode, string url);
    public delegate void OrientationChangedDelegate(UniWebView webView, ScreenOrientation orientation);
    public delegate bool ShouldCloseDelegate(UniWebView webView);

    public event MessageReceivedDelegate OnMessageReceived;
    public event PageFinishedDelegate OnPageFinished;
    public event OrientationChangedDelegate OnOreintationChanged;
    public event ShouldCloseDelegate OnShouldClose;

    readonly List<string> schemes = new List<string>();

    /// <summary>The URL last asked for.</summary>
    public string Url { get; private set; }
    public Rect Frame { get; private set; }
    public bool Visible { get; private set; }
    public bool ZoomEnabled { get; private set; }

    public static void ClearCookies()
    {
    }

    public static string GetCookie(string url, string key)
    {
        return "";
    }

    public void SetFrame(Rect frame)
    {
        Frame = frame;
    }

    public void SetZoomEnabled(bool enabled)
    {
        ZoomEnabled = enabled;
    }

    public void AddUrlScheme(string scheme)
    {
        if (!schemes.Contains(scheme)) schemes.Add(scheme);
    }

    public void Load(string url, bool skipEncoding = false)
    {
        Url = url;
        var colon = url == null ? -1 : url.IndexOf(':');
        var handler = OnMessageReceived;
        if (colon > 0 && schemes.Contains(url.Substring(0, colon)) && handler != null) handler(this, new UniWebViewMessage(url));
    }

    public bool Show(bool fade = false, UniWebViewTransitionEdge edge = UniWebViewTransitionEdge.None, float duration = 0.4f, Action completionHandler = null)
    {
        Visible = true;
        AfterTransition(fade || edge != UniWebViewTransitionEdge.None ? duration : 0f, completionHandler);
        return true;
    }

    public bool Hide(bool fade = false, UniWebViewTransitionEdge edge = UniWebViewTransitionEdge.None, float duration = 0.4f, Action completionHandler = null)
    {
        Visible = false;
        AfterTransition(fade || edge != UniWebViewTransitionEdge.None ? duration : 0f, completionHandler);
        return true;
    }

    void AfterTransition(float duration, Action completionHandler)
    {
        if (completionHandler == null) return;
        if (duration <= 0f || !isActiveAndEnabled) completionHandler();
        else StartCoroutine(CallLater(duration, completionHandler));
    }

    static IEnumerator CallLater(float duration, Action completionHandler)
    {
        yield return new WaitForSeconds(duration);
        completionHandler();
    }
}

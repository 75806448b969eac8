// Stand-in for UniWebView (a native browser laid over the screen): nothing is drawn. Each view is a
// browsing session (WebBrowser.WebPageSession): Load fetches an http(s) page over HTTP and reports
// OnPageFinished(status, url) on the frame loop; a URL in an added scheme (asked for, or reached by
// a link, form or redirect) comes back as OnMessageReceived instead of a load. Navigate and Submit
// stand for the user's click on a link and on the form's button. Cookies are kept in one jar (read
// by GetCookie). Show and Hide call their completion after the transition time.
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

    [NonSerialized] WebBrowser.WebPageSession session;

    WebBrowser.WebPageSession Session
    {
        get
        {
            return session ?? (session = new WebBrowser.WebPageSession(
                url => { var handler = OnMessageReceived; if (handler != null) handler(this, new UniWebViewMessage(url)); },
                (status, url) => { var handler = OnPageFinished; if (handler != null) handler(this, status, url); }));
        }
    }

    /// <summary>The URL last asked for (or reached by a link, form or redirect); the page's links and form fields.</summary>
    public string Url { get { return Session.Url; } }
    public List<string> Links { get { return Session.Links; } }
    public Dictionary<string, string> Fields { get { return Session.Fields; } }
    public bool IsLoading { get { return Session.IsLoading; } }
    public Rect Frame { get; private set; }
    public bool Visible { get; private set; }
    public bool ZoomEnabled { get; private set; }

    public static void ClearCookies()
    {
        WebBrowser.WebPageSession.ClearCookies();
    }

    public static string GetCookie(string url, string key)
    {
        return WebBrowser.WebPageSession.GetCookie(url, key);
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
        Session.AddScheme(scheme);
    }

    public void Load(string url, bool skipEncoding = false)
    {
        Session.Load(url);
    }

    /// <summary>The user's click on a link of the page (or a redirect the page makes).</summary>
    public void Navigate(string url)
    {
        Session.Navigate(url);
    }

    /// <summary>The user types into a field of the page's form and submits it.</summary>
    public void SetField(string name, string value)
    {
        Session.Fields[name] = value;
    }

    public void Submit()
    {
        Session.Submit();
    }

    void OnDestroy()
    {
        Session.Stop();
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

// Stand-in for the CinemaFramework web view plug-in (a native browser drawn into a texture): nothing is
// drawn (the texture is blank). One browsing session (WebBrowser.WebPageSession) shared by the app: LoadUrl
// fetches an http(s) page over HTTP and reports ReceivedOnFinishedPage(url) on the frame loop; a URL in an
// added scheme (asked for, or reached by a link, form or redirect) is reported as ReceivedMessageCallback
// instead. The page's text fields stand for the native keyboard's target: Focus(name) (the user's click
// into a field) opens the keyboard with the field's text, SetKeyboardText replaces it, CloseKeyboard closes
// it. Navigate and Submit stand for the user's click on a link and on the form's button.
using System;
using System.Collections.Generic;
using UnityEngine;

public class CinemaFramework
{
    static readonly CinemaFramework instance = new CinemaFramework();

    readonly WebBrowser.WebPageSession session;
    Texture2D texture;

    CinemaFramework()
    {
        session = new WebBrowser.WebPageSession(
            url => { var handler = ReceivedMessageCallback; if (handler != null) handler(url); },
            (status, url) => { var handler = ReceivedOnFinishedPage; if (handler != null) handler(url); });
        EngineLoop.ResetHooks += () =>
        {
            session.Stop();
            session.Schemes.Clear();
            FocusedField = null;
            KeyboardText = null;
        };
    }

    public static CinemaFramework Instance { get { return instance; } }

    public event Action<string> ReceivedMessageCallback;
    public event Action<string> ReceivedOnFinishedPage;
    public event Action<string> OpenKeyboardCallback;
    public event Action CloseKeyboardCallback;
    public event Action GoBackCallback;

    /// <summary>The page last asked for (or reached by a link, form or redirect); its links and form fields.</summary>
    public string CurrentUrl { get { return session.Url; } }
    public List<string> Links { get { return session.Links; } }
    public Dictionary<string, string> Fields { get { return session.Fields; } }
    public bool IsLoading { get { return session.IsLoading; } }

    /// <summary>The field the keyboard types into (null: keyboard closed) and the text last pushed to it.</summary>
    public string FocusedField { get; private set; }
    public string KeyboardText { get; private set; }

    public bool IsReady()
    {
        return true;
    }

    public Texture GetTexture()
    {
        return texture ?? (texture = new Texture2D(1, 1));
    }

    public void AddUrlScheme(string scheme)
    {
        session.AddScheme(scheme);
    }

    public void LoadUrl(string url)
    {
        FocusedField = null;
        session.Load(url);
    }

    /// <summary>The user's click on a link of the page (or a redirect the page makes).</summary>
    public void Navigate(string url)
    {
        FocusedField = null;
        session.Navigate(url);
    }

    /// <summary>The user's click into a text field of the page: the native keyboard opens with its text.</summary>
    public void Focus(string field)
    {
        string text;
        session.Fields.TryGetValue(field, out text);
        FocusedField = field;
        var handler = OpenKeyboardCallback;
        if (handler != null) handler(text ?? "");
    }

    public void SetKeyboardText(string text)
    {
        KeyboardText = text;
        if (FocusedField != null) session.Fields[FocusedField] = text;
    }

    /// <summary>Closes the keyboard if open (the field keeps its text) and reports it once.</summary>
    public void CloseKeyboard(bool submit)
    {
        if (FocusedField == null) return;
        FocusedField = null;
        var handler = CloseKeyboardCallback;
        if (handler != null) handler();
    }

    /// <summary>The user's click on the form's submit button.</summary>
    public void Submit()
    {
        session.Submit();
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

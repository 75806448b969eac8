/*
 * Wraps one UniWebView instance to show a full-screen page and turns its callbacks into observable
 * streams of URIs. Event handlers are attached in OnEnable and detached in OnDisable, in matching
 * pairs. OpenUrl loads and shows a page and marks it visible. Close, whether called directly or
 * through the view's own close request, completes both streams, hides the view and then destroys
 * this GameObject, so each controller serves a single page session.
 */
using UnityEngine;
using System;
using UniRx;
using System.Collections.Generic;
using TaldeVik.Configuration;

public class UniWebViewController : MonoBehaviour, IWebView, IDisposable {

  [SerializeField]
  private UniWebView currentWebViewInstance;

  private Subject<Uri> onMessageReceived = new Subject<Uri>();
  private Subject<Uri> onPageFinished = new Subject<Uri>();

  private readonly List<string> schemesToAdd = new List<string>();

  private ReactiveProperty<bool> isVisible = new ReactiveProperty<bool>();

  void OnEnable ()
  {
    currentWebViewInstance.OnMessageReceived += CurrentWebViewInstanceOnOnMessageReceived;
    currentWebViewInstance.OnPageFinished += CurrentWebViewInstanceOnOnPageFinished;
    currentWebViewInstance.OnOreintationChanged += CurrentWebViewInstanceOnOnOreintationChanged;
    currentWebViewInstance.OnShouldClose += CurrentWebViewInstanceOnShouldClose;
  }

  void OnDisable ()
  {
    currentWebViewInstance.OnMessageReceived -= CurrentWebViewInstanceOnOnMessageReceived;
    currentWebViewInstance.OnPageFinished -= CurrentWebViewInstanceOnOnPageFinished;
    currentWebViewInstance.OnOreintationChanged -= CurrentWebViewInstanceOnOnOreintationChanged;
    currentWebViewInstance.OnShouldClose -= CurrentWebViewInstanceOnShouldClose;
  }

  private void CurrentWebViewInstanceOnOnOreintationChanged (UniWebView webview, ScreenOrientation orientation)
  {
    // Resets the frame to the whole screen after each rotation, using the new Screen size.
    currentWebViewInstance.SetFrame (new Rect (0, 0, Screen.width, Screen.height));
  }

  private void CurrentWebViewInstanceOnOnPageFinished(UniWebView webview, int statuscode, string url)
  {
    // new Uri throws if the reported url is not an absolute URI.
    onPageFinished.OnNext(new Uri(url));
  }

  private void CurrentWebViewInstanceOnOnMessageReceived (UniWebView webview, UniWebViewMessage message)
  {
    onMessageReceived.OnNext(new Uri(message.RawMessage));
  }

  bool CurrentWebViewInstanceOnShouldClose(UniWebView webview)
  {
    // Sends the view's own close request through Close, so the streams complete and the GameObject
    // is destroyed just as with a direct call.
    Close();
    return true;
  }

  public void OpenUrl(string url, bool clearCookies = false)
  {
    // Cookies are cleared on every open in non-release builds, and in release builds only when
    // clearCookies is true.
    if (!ConfigurationManager.BuildConfiguration.ReleaseBuild || clearCookies)
      UniWebView.ClearCookies();

    foreach (var scheme in schemesToAdd)
    {
      currentWebViewInstance.AddUrlScheme(scheme);
    }

    currentWebViewInstance.SetZoomEnabled(true);
    currentWebViewInstance.Load(url, false);
    currentWebViewInstance.Show(false, UniWebViewTransitionEdge.None, 0.4f, null);

    isVisible.Value = true;
  }

  public void AddScheme(string scheme)
  {
    currentWebViewInstance.AddUrlScheme(scheme);
  }

  public void Close()
  {
    // The visibility flag makes Close act once per open; without it, a second call would complete
    // the subjects again and start another hide.
    if (!isVisible.Value)
    {
      return;
    }

    isVisible.Value = false;

    onMessageReceived.OnCompleted();
    onPageFinished.OnCompleted();

    // The GameObject is destroyed only in the hide callback, after the 0.4 second transition.
    currentWebViewInstance.Hide(true, UniWebViewTransitionEdge.None, 0.4f, () => { Destroy(gameObject);});
  }

  public void ClearCookies()
  {
    UniWebView.ClearCookies ();
  }

  public IObservable<Uri> OnMessageReceieved ()
  {
    return onMessageReceived;
  }

  public IObservable<Uri> OnPageFinished()
  {
    return onPageFinished;
  }

  public IReadOnlyReactiveProperty<bool> IsActive
  {
    get { return isVisible;}
  }

  public void Dispose()
  {
    onMessageReceived.Dispose();
    onPageFinished.Dispose();
  }
}

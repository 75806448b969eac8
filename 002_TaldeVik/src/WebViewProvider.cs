/*
 * Keeps at most one web view open at a time and publishes it through CurrentWebView.
 */
using System;
using UniRx;
using Zenject;

public class WebViewProvider : IDisposable {

  [Inject]
  private WebViewFactory webViewFactory;

  private ReactiveProperty<IWebView> currentWebView = new ReactiveProperty<IWebView>();

  public IReadOnlyReactiveProperty<IWebView> CurrentWebView
  {
    get { return currentWebView;}
  }

  public WebViewActivity CurrentActivity { get; private set; }

  public IWebView GetOrCreateWebView (WebViewActivity webViewActivity)
  {
    // Any open view is always closed first, and a new view is always created, even for the same
    // activity.
    CloseCurrentWebView();
    CurrentActivity = webViewActivity;

    currentWebView.Value = webViewFactory.Create();
    return currentWebView.Value;
  }

  public void CloseCurrentWebView ()
  {
    if (currentWebView.Value == null)
    {
      return;
    }

    // Clearing the value after Close makes later calls return early and shows subscribers null.
    CurrentActivity = WebViewActivity.None;
    currentWebView.Value.Close ();
    currentWebView.Value = null;
  }

  public void Dispose()
  {
    currentWebView?.Dispose();
  }
}

/*
 * An in-app web page (UniWebViewController on phones, VrWebViewController in the headset): opens
 * a URL and reports the app-scheme URLs the page navigates to.
 */
using System;
using UniRx;

public interface IWebView
{
  void OpenUrl(string url, bool clearCookies = false);
  void AddScheme(string scheme);
  void Close();
  void ClearCookies();
  IObservable<Uri> OnMessageReceieved();
  IObservable<Uri> OnPageFinished();
  IReadOnlyReactiveProperty<bool> IsActive { get; }
}

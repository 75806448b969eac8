/*
 * Shares a link through the Facebook web share dialog inside an in-app web view. Execute builds a
 * custom redirect scheme, fills the configured interstitial URL template with it, and opens the
 * dialog with that template as redirect_uri. When the web view later reports a message whose host
 * is share-complete, it closes. At most one such listener exists at a time, and Dispose removes
 * it.
 */
using System;
using Facebook.Unity;
using TaldeVik.Configuration;
using UniRx;
using UnityEngine;

namespace TaldeVik.Social
{
    public class OpenSharePageInWebViewStrategy : IShareFlowStrategy, IDisposable
    {
        private const string facebookSharingUrl = "https://www.facebook.com/dialog/share?";
        private const string RedirectURIPath = "share-complete";

        private FacebookManager fbManager;
        private WebViewProvider webViewProvider;
        private IDisposable messageRecievedDisposable;
        private ApplicationState applicationState;

        public OpenSharePageInWebViewStrategy(FacebookManager fbManager, WebViewProvider webViewProvider, ApplicationState _applicationState)
        {
            this.fbManager = fbManager;
            this.webViewProvider = webViewProvider;
            this.applicationState = _applicationState;
        }

        public void Execute(string displayText, string linkURL)
        {
            // if the listeners are setup, stop
            if (messageRecievedDisposable != null)
            {
                // Disposing the earlier subscription keeps repeated Execute calls from stacking
                // listeners.
                messageRecievedDisposable.Dispose();
            }

            // Example: a client id of abc gives taldevik-abc-ovr on an OVR device and
            // taldevik-abc-cardboard otherwise.
            string redirectScheme = string.Format("taldevik-{0}-{1}", ConfigurationManager.BuildConfiguration.ClientId, PlatformManager.IsOVR() ? "ovr" : "cardboard");

            string interstitialURL = applicationState.Settings.Value.interstitialURLTemplate;
            interstitialURL = interstitialURL.Replace("{redirect_url}", WWW.EscapeURL(redirectScheme + "://share-complete"));
            // {&client_id} becomes &client_id= followed by the id, so the template decides where
            // that parameter sits. The finished interstitial URL is escaped again when it is
            // appended as redirect_uri.
            interstitialURL = interstitialURL.Replace("{&client_id}", string.Format("&client_id={0}", ConfigurationManager.BuildConfiguration.ClientId));

            // construct the http url for open a facebook share dialog
            string url = facebookSharingUrl + "app_id=" + fbManager.facebookAppId
                + "&href=" + WWW.EscapeURL(linkURL)
                + "&$og_title=" + WWW.EscapeURL(displayText)
                + "&redirect_uri=" + WWW.EscapeURL(interstitialURL);
            // get the webview
            IWebView webView = webViewProvider.GetOrCreateWebView(WebViewActivity.FacebookLogin);

            // add the custom scheme to the webview
            webView.AddScheme(redirectScheme);
            // tell the webview to open the url
            webView.OpenUrl(url, false);

            // Listen for the custom scheme to be called
            messageRecievedDisposable = webView.OnMessageReceieved()
                .Where(message =>
                {
                    // Null messages and messages with any other host are ignored.
                    return message != null && message.Host == RedirectURIPath;
                })
                .Subscribe(message =>
                {
                    // close the webview
                    webView.Close();
                });

        }

        public void Dispose()
        {
            // if the listeners are setup, stop
            if (messageRecievedDisposable != null)
            {
                // This only stops listening and leaves the web view open.
                messageRecievedDisposable.Dispose();
            }
        }
    }
}

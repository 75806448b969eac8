/*
 * Handles Facebook login and forwards the resulting access token to the backend through
 * SocialManager. Initialize stores the app id, starts the SDK and starts it again whenever the app
 * resumes. InitCallback refreshes the token of an existing session, and HandleResult stores that
 * token and sends it on. LoginWithPermissions runs native login and initializes the SDK first if
 * needed, while LogInThroughWeb opens a web view and reads the token from the redirect URI.
 * SocialManager and ApplicationState arrive through Zenject field injection after construction,
 * and Dispose cancels any web login that is still waiting.
 */
namespace TaldeVik.Social
{
    using Facebook.Unity;
    using TaldeVik.Deeplinking;
    using System.Collections.Generic;
    using System.Linq;
    using TaldeVik.Utils;
    using UniRx;
    using UnityEngine;
    using TaldeVik.Configuration;
    using System;
    using Zenject;

    /// <summary>
    /// Manages Facebook functionalities.
    /// </summary>
    public class FacebookManager : IDisposable
    {
        /// <summary>
        /// Contains Facebook Access Token.
        /// </summary>
        string facebookAccessToken;

        /// <summary>
        /// Postfix value in the url to send Facebook login data to the backend.
        /// <see cref="SocialManager.SendLoginData(string, string)"/>.
        /// </summary>
        const string fbSessionsURL = "/api/v2/sessions/facebook/";

        /// <summary>
        /// Deeplink arguments.
        /// </summary>
        private DeeplinksArgs deeplinksArgs;
        /// <summary>
        /// Close the window on exit / application quit event if there is no valid response yet.
        /// </summary>
        private bool authenticateOnQuit;
        /// <summary>
        /// Contains URL for authentication and permission requesting.
        /// </summary>
        private string authenticateURL;
        /// <summary>
        /// Public profile permission; get's public information
        /// limits email availablility: https://developers.facebook.com/docs/facebook-login/permissions
        /// </summary>
        private const string publicProfilePermission = "public_profile";
        /// <summary>
        /// Email permission; get user's email
        /// limits email availablility: https://developers.facebook.com/docs/facebook-login/permissions
        /// </summary>
        private const string emailPermission = "email";
        /// <summary>
        /// User's friends permission
        /// </summary>
        private const string friendsPermission = "user_friends";

        /// <summary>
        /// Supplies the web view that LogInThroughWeb opens.
        /// </summary>
        WebViewProvider webViewProvider;

        /// <summary>
        /// LogOut disconnects it right after the Facebook logout.
        /// </summary>
        P2PManager p2pManager;

        public FacebookManager(WebViewProvider webViewProvider, P2PManager p2pManager)
        {
            this.webViewProvider = webViewProvider;
            this.p2pManager = p2pManager;
        }

        readonly System.TimeSpan ErrorNotificationTimeout = System.TimeSpan.FromSeconds(30);

        /// <summary>
        /// Facebook application id.
        /// </summary>
        public string facebookAppId { get; private set; }

        /// <summary>
        /// Field-injected by Zenject after the constructor runs, so it is still null inside the
        /// constructor; it receives the token together with fbSessionsURL.
        /// </summary>
        [Inject] SocialManager socialManager = default;
        /// <summary>
        /// Read only in LogInThroughWeb, for the login URL template in its settings.
        /// </summary>
        [Inject] ApplicationState applicationState = default;

        /// <summary>
        ///  LogOut button clicked.
        /// </summary>
        public void LogOut()
        {
            FB.LogOut();
            p2pManager.Disconnect();
        }

        /// <summary>
        /// Initialize  facebookapp id.
        /// </summary>
        /// <param name="applicationSettingsFacebookAppId">Facebook application id.</param>
        public void Initialize(string applicationSettingsFacebookAppId)
        {
            Debug.Log("[Facebook] Set facebook appid: " + applicationSettingsFacebookAppId);
            facebookAppId = applicationSettingsFacebookAppId;

            // Every resume from pause calls FB.Init again through OnApplicationPause, which lets
            // InitCallback refresh a logged-in token.
            Observable.EveryApplicationPause().Subscribe(OnApplicationPause);

            // Skips setup when the SDK is already initialized or no id was given; an empty string
            // still passes this check, unlike the check in OnApplicationPause.
            if (!FB.IsInitialized && facebookAppId != null)
            {
                FB.Init(facebookAppId, 
                    cookie: true, 
                    logging: true, 
                    status: true, 
                    xfbml: false, 
                    javascriptSDKLocale: "en_US", 
                    onInitComplete: InitCallback);
            }
        }

        /// <summary>
        /// Unity application pause callback.
        /// </summary>
        /// <param name="pauseStatus">The pause state has changed.</param>
        private void OnApplicationPause(bool pauseStatus)
        {
            // Only the resume transition, where pauseStatus is false, does anything; FB.Init is
            // called here without checking FB.IsInitialized.
            if (pauseStatus == false)
            {
                if (!string.IsNullOrEmpty(facebookAppId))
                {
                    FB.Init(facebookAppId, 
                        cookie: true, 
                        logging: true, 
                        status: true, 
                        xfbml: false, 
                        javascriptSDKLocale: "en_US", 
                        onInitComplete: InitCallback);
                }
                else
                {
                    Debug.LogWarning("[Facebook] Cannot initialize facebook when app resumed because the application id is null or empty.");
                }

            }
        }

        /// <summary>
        /// Facebook SDK only supports login with native application
        /// openURL when app is not installed. Unity does.
        /// Will not support login from editor and device editor.
        /// <seealso cref="https://developers.facebook.com/docs/unity/howtos/login/"/>.
        /// </summary>
        public void LoginWithPermissions()
        {
            if (FB.IsInitialized)
            {
                // Asks for public profile, email and friends read permissions together;
                // HandleResult processes the outcome.
                List<string> permissions = new List<string>();
                permissions.Add(publicProfilePermission);
                permissions.Add(emailPermission);
                permissions.Add(friendsPermission);
                FB.LogInWithReadPermissions(permissions, HandleResult);
            }
            else
            {
                // Passing this method as onInitComplete retries the login when the SDK reports
                // that init has finished, so callers need not wait for init themselves.
                FB.Init(facebookAppId, 
                    cookie: true, 
                    logging: true, 
                    status: true, 
                    xfbml: false, 
                    javascriptSDKLocale: "en_US", 
                    onInitComplete: LoginWithPermissions);
            }
        }

        /// <summary>
        /// Get SDK callback setter.
        /// </summary>
        private void InitCallback()
        {
            if (FB.IsInitialized)
            {
                FB.ActivateApp();
                // For an existing session, the refreshed token goes to HandleResult, which stores
                // it and sends it to the backend just as a fresh login does.
                if (FB.IsLoggedIn)
                {
                    FB.Mobile.RefreshCurrentAccessToken(HandleResult);
                }

                AndroidJNIHelper.debug = false;
            }
            else
            {
                Debug.LogWarning("[Facebook] Failed to Initialize the Facebook SDK");
            }

            AndroidJNIHelper.debug = false;
        }

        /// <summary>
        /// Process result on login and on login with permissions.
        /// </summary>
        /// <param name="result">Result token.</param>
        private void HandleResult(IResult result)
        {
            // The checks run in order: null, error, cancelled, then a non-empty raw result counts
            // as success; any other case falls through to the failure event at the end.
            if (result == null)
            {
                Debug.LogWarning("[Facebook] Null Response");
            }
            // The response will be null or empty string when cancelled
            else if (!string.IsNullOrEmpty(result.Error))
            {
                Debug.LogWarning("[Facebook] Error Response:\n" + result.Error);
            }
            else if (result.Cancelled)
            {
                Debug.LogWarning("[Facebook] Cancelled Response:\n" + result.RawResult);
            }
            else if (!string.IsNullOrEmpty(result.RawResult))
            {
                Debug.Log("[Facebook] Success Response:\n" + result.RawResult);
                // Takes the token from the SDK's current access token rather than from the result,
                // and sends it before raising the success event; the return skips the failure
                // event.
                SetAccessToken(AccessToken.CurrentAccessToken.TokenString);
                SendLoginDataToWebRequestManager();
                EventManager.Raise(Events.RECEIVED_LOGIN_RESPONSE_FROM_FB, null, new FacebookLoginResponseEventArgs(true, result));
                return;
            }
            else
            {
                Debug.LogWarning("[Facebook] Empty Response\n");
            }
            EventManager.Raise(Events.RECEIVED_LOGIN_RESPONSE_FROM_FB, null, new FacebookLoginResponseEventArgs(false, result));
        }

        /// <summary>
        /// Set FB access token.
        /// </summary>
        /// <param name="token">Access token.</param>
        private void SetAccessToken(string token)
        {
            this.facebookAccessToken = token;
        }

        /// <summary>
        /// Refresh Callback.
        /// Check if currently logged in else login again.
        /// </summary>
        /// <param name="result">Result instance.</param>
        private void RefreshCallback(IAccessTokenRefreshResult result)
        {
            // Sends the stored token if the session is still logged in, and otherwise starts the
            // full permission login again.
            if (FB.IsLoggedIn)
            {
                SendLoginDataToWebRequestManager();
            }
            else
            {
                LoginWithPermissions();
            }
        }

        /// <summary>
        /// Sends login data to web request manager. Receives User Access Token and sends to backend.
        /// <see cref="SocialManager.SendLoginData(string, string)"/>
        /// </summary>
        private void SendLoginDataToWebRequestManager()
        {
            // Posts whatever facebookAccessToken holds, which is null if no token has been set
            // yet.
            this.socialManager.SendLoginData(fbSessionsURL, this.facebookAccessToken);
        }

        /// <summary>
        /// Holds the pending web-view message subscription, so a new web login or Dispose can
        /// cancel it.
        /// </summary>
        IDisposable messageRecievedDisposable;

        public void LogInThroughWeb()
        {
            // Disposes any earlier subscription so only the latest web view's redirect is handled.
            if (messageRecievedDisposable == null)
            {
            }
            else
            {
                messageRecievedDisposable.Dispose();
            }

            // Builds the redirect scheme from the build's client id and the platform; for example,
            // client id 7 gives taldevik-7-ovr on OVR and taldevik-7-cardboard on any other
            // platform.
            string scheme = string.Format("taldevik-{0}-{1}", ConfigurationManager.BuildConfiguration.ClientId, PlatformManager.IsOVR() ? "ovr" : "cardboard");

            var url = applicationState.Settings.Value.facebookLoginURLTemplate;
            url = url.Replace("{redirect_uri}", WWW.EscapeURL(scheme + "://facebook-connect"));

            var webView = webViewProvider.GetOrCreateWebView(WebViewActivity.FacebookLogin);

            webView.AddScheme(scheme);

            // First() takes only the first message and then completes, so later messages from the
            // same view are ignored; the subscription is made before OpenUrl so an early message
            // is not missed.
            messageRecievedDisposable = webView.OnMessageReceieved().First().Subscribe(uri =>
            {
                var queries = UriUtils.ParseUriQueriesToDictionary(uri);
                // Reads the access_token query value from the redirect URI; FirstOrDefault does
                // not throw when that key is absent.
                facebookAccessToken = queries.FirstOrDefault(args => args.Key == "access_token").Value;
                if (string.IsNullOrEmpty(facebookAccessToken))
                {
                    Debug.LogWarning("[Facebook] No access token in web login response");
                    webView.Close();
                    EventManager.Raise(Events.RECEIVED_LOGIN_RESPONSE_FROM_FB, null, new FacebookLoginResponseEventArgs(false, null));
                    return;
                }
                SetAccessToken(facebookAccessToken);
                socialManager.SendLoginData(fbSessionsURL, facebookAccessToken);

                // With a token, closes the view only after the token has been handed to SocialManager.
                webView.Close();
            });

            webView.OpenUrl(url, false);
        }

        public void Dispose()
        {
            // Cancels a web login that is still waiting for its redirect message.
            if (messageRecievedDisposable == null)
            {
            }
            else
            {
                messageRecievedDisposable.Dispose();
            }
        }
    }
}

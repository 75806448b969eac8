/*
 * Runs an account-linking flow over EllezoAuthAPI and a web view, and keeps a persisted signed-in
 * flag. Authenticate chains one observable: request a registration code, open the activation page
 * with it, wait for the web view to load the configured thanks page, then poll the token and
 * authorize requests with retries. A failure goes out through OnAuthenticationFailed and ends the
 * chain; only a value from the authorize request marks the user authenticated, closes the web view
 * and stores the flag in PlayerPrefs, which the constructor reads back.
 */
using System;
using TaldeVik;
using TaldeVik.Security;
using LorraRex;
using UniRx;
using UnityEngine;

namespace MiriTro.Ellezo
{
    public class EllezoAuthentication : IAuthenticationService, IDisposable
    {
        private const string DebugTag = "[EllezoAuthentication]";
        
        private const string HasAuthenticatedPlayerPrefsKey = "EllezoHasAuthenticated";
        /// <summary>
        /// Retries per polling step, one second apart, so each step keeps trying for about twenty
        /// seconds before its catch runs.
        /// </summary>
        const int PollRetryCount = 20;
        /// <summary>
        /// Starts empty and is never assigned in this class.
        /// </summary>
        readonly ReactiveProperty<string> credentials = new ReactiveProperty<string>(string.Empty);
        public IReadOnlyReactiveProperty<string> Credentials => credentials;
        readonly EllezoAuthAPI.Config config;
        readonly IWebView webView;
        readonly string deviceId;
        IDisposable authenticateDisposable;
        readonly ReactiveProperty<bool> isAuthenticated = new ReactiveProperty<bool>(false);
        readonly Subject<AuthenticationFailed> onAuthenticationFailed = new Subject<AuthenticationFailed>();

        public EllezoAuthentication(EllezoAuthAPI.Config config, IWebView webView)
        {
            this.config = config;
            this.webView = webView;
            deviceId = ApplicationState.DeviceID;
            // A missing key reads as false; a stored value other than True or False makes
            // Convert.ToBoolean throw.
            isAuthenticated.Value = Convert.ToBoolean(PlayerPrefs.GetString(HasAuthenticatedPlayerPrefsKey, bool.FalseString));
        }
        
        public void Authenticate()
        {
            // Disposing the earlier subscription cancels a flow still waiting or polling, so one
            // attempt runs at a time.
            if (authenticateDisposable != null)
            {
                authenticateDisposable.Dispose();
            }
            
            Debug.Log(DebugTag + "Authenticating...");
            authenticateDisposable = EllezoAuthAPI.GetRegistrationCode.MakeRequest(config, deviceId)
                .Do(response =>
                {
                    // Page loads are ignored until the URL equals loginThanksPageUri exactly; each
                    // such load starts a new polling run, passing the registration response on.
                    webView.OpenUrl(EllezoAuthAPI.GetActivateUri(config, response.code).AbsoluteUri, false);
                })
                .SelectMany(_ => webView.OnPageFinished().Where(uri => uri.AbsoluteUri == config.loginThanksPageUri),
                    (getRegistrationCode, uri) => getRegistrationCode)
                .SelectMany(x =>
                {
                    Debug.Log(DebugTag + "Polling for authentication success...");
                    // On WWWErrorException the request is retried up to PollRetryCount times; if
                    // it still fails, CatchIgnore raises a failure and completes empty, so the
                    // authorize step never runs.
                    return EllezoAuthAPI.GetAuthNToken.MakeRequest(config, deviceId)
                        .OnErrorRetry(
                            (WWWErrorException ex) =>
                            {
                                Debug.Log("Not authenticated, trying again");
                            }, PollRetryCount, TimeSpan.FromSeconds(1))
                        .CatchIgnore((WWWErrorException ex) =>
                        {
                            // 410 gets the expired message; 404 and every other status get the
                            // generic retry message.
                            if ((int) ex.StatusCode == 404)
                            {
                                onAuthenticationFailed.OnNext(new AuthenticationFailed()
                                {
                                    UserMessage = LocManager.LocalizeString("AUTH_PLEASE_TRY_AGAIN"),
                                    ErrorCode = ex.StatusCode.ToString()
                                });
                            }
                            else if ((int) ex.StatusCode == 410)
                            {
                                onAuthenticationFailed.OnNext(new AuthenticationFailed()
                                {
                                    UserMessage = LocManager.LocalizeString("AUTH_EXPIRED"),
                                    ErrorCode = ex.StatusCode.ToString()
                                });
                            }
                            else
                            {
                                onAuthenticationFailed.OnNext(new AuthenticationFailed()
                                {
                                    UserMessage = LocManager.LocalizeString("AUTH_PLEASE_TRY_AGAIN"),
                                    ErrorCode = ex.StatusCode.ToString()
                                });
                            }
                        });
                })
                .SelectMany(x =>
                {
                    // Same retry pattern as the token poll; a final 403 is reported as a
                    // content-access failure, other statuses as the generic message.
                    return EllezoAuthAPI.Authorize.MakeRequest(config, deviceId)
                        .OnErrorRetry(
                            (WWWErrorException ex) =>
                            {
                                Debug.Log("Not authenticated, trying again");
                            }, PollRetryCount, TimeSpan.FromSeconds(1))
                        .CatchIgnore((WWWErrorException ex) =>
                        {
                            if ((int) ex.StatusCode == 403)
                            {
                                onAuthenticationFailed.OnNext(new AuthenticationFailed()
                                {
                                    UserMessage = LocManager.LocalizeString("AUTH_CONTENT_ACCESS_ERROR"),
                                    ErrorCode = ex.StatusCode.ToString()
                                });
                            }
                            else
                            {
                                onAuthenticationFailed.OnNext(new AuthenticationFailed()
                                {
                                    UserMessage = LocManager.LocalizeString("AUTH_PLEASE_TRY_AGAIN"),
                                    ErrorCode = ex.StatusCode.ToString()
                                });
                            }
                        });
                })
                .CatchIgnore((WWWErrorException ex) =>
                {
                    // Catches HTTP errors the inner catches do not, such as a failed
                    // registration-code POST.
                    Debug.LogError(DebugTag + "Unexpceted error: " + ex.RawErrorMessage);
                    onAuthenticationFailed.OnNext(new AuthenticationFailed()
                    {
                        UserMessage = LocManager.LocalizeString("AUTH_PLEASE_TRY_AGAIN"),
                        ErrorCode = ex.StatusCode.ToString()
                    });
                })
                .CatchIgnore((ArgumentException ex) =>
                {
                    // Reached when the registration response is not valid JSON; no ErrorCode is
                    // set.
                    onAuthenticationFailed.OnNext(new AuthenticationFailed()
                    {
                        UserMessage = LocManager.LocalizeString("AUTH_PLEASE_TRY_AGAIN")
                    });
                })
                .Subscribe(_ =>
                {
                    // Runs only when the authorize request yields a value; the saved flag makes
                    // the next constructor start authenticated.
                    Debug.Log(DebugTag + "Successfully authenticated!");
                    webView.Close();
                    isAuthenticated.Value = true;
                    PlayerPrefs.SetString(HasAuthenticatedPlayerPrefsKey, bool.TrueString);
                });
        }

        public void ClearAuthentication()
        {
            isAuthenticated.Value = false;
            // Writes "False" rather than deleting the key, so the constructor reads false next
            // time.
            PlayerPrefs.SetString(HasAuthenticatedPlayerPrefsKey, bool.FalseString);
        }

        public IReadOnlyReactiveProperty<bool> IsAuthenticated => isAuthenticated;
        public IObservable<AuthenticationFailed> OnAuthenticationFailed => onAuthenticationFailed;
        public void Dispose()
        {
            credentials?.Dispose();
            authenticateDisposable?.Dispose();
            isAuthenticated?.Dispose();
            onAuthenticationFailed?.Dispose();
        }
    }
}

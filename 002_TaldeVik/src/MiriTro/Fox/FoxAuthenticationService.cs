/*
 * Signs the user in through a registration page in a web view and keeps the resulting access token
 * in reactive properties and in PlayerPrefs. The constructor builds a deep-link scheme from the
 * client id and the headset platform and puts it into the registration URL. It also restores any
 * saved token, so a returning user starts authenticated. Authenticate opens the page, then reads
 * the access_token cookie when the redirect deep link arrives, or when the web view closes while
 * the user is still unauthenticated. ClearAuthentication resets both properties and the saved key,
 * and Dispose ends the web view subscriptions.
 */
using System;
using TaldeVik.Configuration;
using TaldeVik.Discovery;
using TaldeVik.Security;
using UniRx;
using UnityEngine;
using Zenject;

namespace MiriTro.Fox
{
    public class FoxAuthenticationService : IAuthenticationService, IDisposable
    {
        /// <summary>
        /// PlayerPrefs key that keeps the access token between launches; it is written on each
        /// successful sign-in and deleted by ClearAuthentication.
        /// </summary>
        private const string PlayerPrefsKey = "FoxCredentials";

        private const string RedirectURIPath = "com.taldevik.connected";
        private const string ServerUrl = "https://www.streamportal.example";
        private const string Host = "www.streamportal.example";
        private const string RegisterPath = "/register/";
        private const string AccessTokenCookieKey = "access_token";

        private readonly string RegistrationUrl = ServerUrl + RegisterPath;
        private readonly string RedirectURL;
        private readonly string RedirectURIScheme;
        private readonly string AuthenticationEndpoint;

        /// <summary>
        /// Zenject fills these after construction, so the constructor cannot use them; Authenticate
        /// depends on webViewProvider being set.
        /// </summary>
        [Inject] private readonly WebViewProvider webViewProvider;
        [Inject] private ContentLoadErrorSignal contentLoadErrorSignal;

        private readonly ReactiveProperty<string> credentials = new ReactiveProperty<string>();
        private readonly ReactiveProperty<bool> isAuthenticated = new ReactiveProperty<bool>();
        private readonly CompositeDisposable disposables = new CompositeDisposable();

        public FoxAuthenticationService(string deviceId)
        {
            // No failure events are raised; subscribers get an immediate completion.
            OnAuthenticationFailed = Observable.Empty<AuthenticationFailed>();
            //Set up the application deep linking
            RedirectURIScheme = $"taldevik-{ConfigurationManager.BuildConfiguration.ClientId}-{(PlatformManager.IsOVR() ? "ovr" : "cardboard")}";
            RedirectURL = $"{RedirectURIScheme}://{RedirectURIPath}";

            // The redirect URL is percent-escaped so it stays one query value; deviceId is
            // inserted as given.
            AuthenticationEndpoint = string.Format("{0}?device_type=web&device_id={1}&redirect_url={2}",
                    RegistrationUrl,
                    deviceId,
                    Uri.EscapeDataString(RedirectURL));
            
            // A non-empty saved token marks the user authenticated before anyone subscribes;
            // ReactiveProperty replays its current value to later subscribers, so they still see
            // it.
            if (TryLoadCredentialsFromPlayerPrefs(out var c))
            {
                credentials.Value = c;
                isAuthenticated.Value = true;
            }
        }

        public IReadOnlyReactiveProperty<string> Credentials
        {
            get { return credentials; }
        }

        public IReadOnlyReactiveProperty<bool> IsAuthenticated
        {
            get { return isAuthenticated; }
        }

        public IObservable<AuthenticationFailed> OnAuthenticationFailed { get; }

        public void Authenticate()
        {
            var webView = webViewProvider.GetOrCreateWebView(WebViewActivity.CableAuthentication);
            webView.OpenUrl(AuthenticationEndpoint, true);
            webView.AddScheme(RedirectURIScheme);

            // Only messages whose host equals RedirectURIPath, the deep link back from the page,
            // are handled; the cookie is read by Host and then by ServerUrl, and the view closes
            // whether or not a token was found.
            webView.OnMessageReceieved()
                .Where(uri => uri != null && uri.Host == RedirectURIPath)
                .Subscribe(message =>
                {
                    var accessToken = UniWebView.GetCookie(Host, AccessTokenCookieKey);
                    if (string.IsNullOrEmpty(accessToken))
                    {
                        accessToken = UniWebView.GetCookie(ServerUrl, AccessTokenCookieKey);
                    }

                    if (!string.IsNullOrEmpty(accessToken))
                    {
                        credentials.Value = accessToken;
                        isAuthenticated.Value = true;
                        SaveCredentialsToPlayerPrefs(accessToken);
                    }
                    webView.Close();
                })
                .AddTo(disposables);

            // Fallback when the view becomes inactive without a matching redirect: the cookie is
            // read once more, but only while still unauthenticated.
            webView.IsActive
                .Where(isVisible => !isVisible)
                .Where(_ => !isAuthenticated.Value)
                .Subscribe(_ =>
                {
                    var accessToken = UniWebView.GetCookie(Host, AccessTokenCookieKey);
                    if (string.IsNullOrEmpty(accessToken))
                    {
                        accessToken = UniWebView.GetCookie(ServerUrl, AccessTokenCookieKey);
                    }

                    if (!string.IsNullOrEmpty(accessToken))
                    {
                        credentials.Value = accessToken;
                        isAuthenticated.Value = true;
                        SaveCredentialsToPlayerPrefs(accessToken);
                    }
                })
                .AddTo(disposables);
        }

        public void ClearAuthentication()
        {
            credentials.Value = null;
            isAuthenticated.Value = false;
            if (PlayerPrefs.HasKey(PlayerPrefsKey))
            {
                PlayerPrefs.DeleteKey(PlayerPrefsKey);
            }
        }

        private void SaveCredentialsToPlayerPrefs(string credentials)
        {
            if (string.IsNullOrEmpty(credentials))
            {
                Debug.LogError("[FoxAuthenticationService] Failed to save credentials to player prefs because credentials are null or invalid");
                return;
            }

            PlayerPrefs.SetString(PlayerPrefsKey, credentials);
        }

        private bool TryLoadCredentialsFromPlayerPrefs(out string credentials)
        {
            // The null default makes a missing key yield null, which counts as no credentials, as
            // an empty string does.
            credentials = PlayerPrefs.GetString(PlayerPrefsKey, null);
            return !string.IsNullOrEmpty(credentials);
        }

        public void Dispose()
        {
            disposables.Dispose();
        }
    }
}

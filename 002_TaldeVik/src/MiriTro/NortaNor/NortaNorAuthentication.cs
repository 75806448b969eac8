/*
 * Signs the user in against the auth API and keeps the session alive. A session can start in three
 * ways: a stored refresh token, a deeplink carrying tokens, or a login page in a web view that
 * posts the typed credentials back through a custom URL scheme. Each success path stores the
 * refresh token, username and country in PlayerPrefs, publishes the access token, sets
 * IsAuthenticated and then pushes the token lifetime into expirationSeconds. That stream starts a
 * timer, and when it fires the stored-token refresh runs again with refreshDue set so the
 * already-authenticated guard lets it through.
 */
using System;
using System.Text;
using TaldeVik;
using TaldeVik.Deeplinking;
using TaldeVik.Security;
using TaldeVik.Utils;
using MiriTro.NortaNor.AuthAPI;
using UniRx;
using UnityEngine;
using GetNewToken = MiriTro.NortaNor.AuthAPI.GetNewToken;
using EventManager = TaldeVik.EventManager;

namespace MiriTro.NortaNor
{
    public class NortaNorAuthentication : IAuthenticationService, IDisposable
    {
        private const string DebugTag = "[NortaNorAuthentication]";

        /// <summary>
        /// Holds the current access token. Every success path sets it before isAuthenticated, so a
        /// subscriber reacting to IsAuthenticated can already read the token.
        /// </summary>
        private readonly ReactiveProperty<string> credentials = new ReactiveProperty<string>();
        private readonly ReactiveProperty<bool> isAuthenticated = new ReactiveProperty<bool>(); 
        private readonly Subject<AuthenticationFailed> onAuthenticationFailed = new Subject<AuthenticationFailed>();
        private readonly CompositeDisposable disposables = new CompositeDisposable();
        /// <summary>
        /// Kept apart from disposables so that a new deeplink cancels only a validation still
        /// pending from an earlier deeplink, and leaves the refresh timer and the login flow
        /// running.
        /// </summary>
        private readonly CompositeDisposable deeplinkDisposables = new CompositeDisposable();

        private readonly NortaNorSSOConfig config;
        private readonly WebViewProvider webViewProvider;
    
        /// <summary>
        /// Local HTML login page shipped in StreamingAssets. Its form reports the entered
        /// credentials by navigating to a URL with the scheme below.
        /// </summary>
        private readonly string LoginPageUrl = UniWebViewHelper.StreamingAssetURLForPath("dtv_login.html");
    
        // Player Prefs Strings
        private const string RefreshTokenPlayerPref = "dtv_refreshToken";
        private const string UsernamePlayerPref = "dtv_username";
        private const string CountryPlayerPref = "dtv_country";
    
        /// <summary>
        /// The web view only forwards messages whose URI uses this scheme, after AddScheme
        /// registers it. The login handler also ignores any other scheme.
        /// </summary>
        private const string Scheme = "directv-vr";
        /// <summary>
        /// Token lifetime in seconds, pushed after each successful sign-in. Each value that passes
        /// the filters in the constructor starts its own refresh timer.
        /// </summary>
        private readonly Subject<int> expirationSeconds = new Subject<int>();
        private IDisposable authenticateDisposable;
        /// <summary>
        /// Read only by the synchronous guard at the top of AuthenticateWithRefreshToken. That
        /// guard runs before the request goes out, so clearing the flag right after the call
        /// returns is enough.
        /// </summary>
        private bool refreshDue;

        public NortaNorAuthentication(NortaNorSSOConfig config, WebViewProvider webViewProvider)
        {
            this.config = config;
            this.webViewProvider = webViewProvider;

            // Restores a saved session at construction, without waiting for Authenticate. With no
            // saved data, nothing happens.
            AuthenticateWithRefreshTokenFromPlayerPrefs();

            // Deeplink sign-in stays active until Dispose removes this listener.
            EventManager.AddListener<DeeplinksEvent>(Events.DEEPLINK_RECEIVED, HandleDeeplinkReceived);

            // The timer runs on the thread pool and its result is moved back to the main thread,
            // because the refresh path uses PlayerPrefs and Unity logging. The IsAuthenticated
            // check is made when a value is pushed, so every caller must set isAuthenticated
            // before calling OnNext.
            expirationSeconds
                // Only attempt to refresh when refreshing is "enabled", hence authentication status
                .Where(_ => IsAuthenticated.Value)

                // Filter out negative expirations
                .Where(seconds => seconds > 0)
                .SelectMany(seconds => Observable.Timer(TimeSpan.FromSeconds(seconds), Scheduler.ThreadPool).ObserveOnMainThread(), (seconds, timer) => Unit.Default)
                .Subscribe(_ =>
                {
                    Debug.Log($"{DebugTag}Token has expired, attempting to refresh...");
                    // Lets the refresh pass the guard that normally ignores calls while already
                    // authenticated. If ClearAuthentication deleted the stored keys in the
                    // meantime, the load finds nothing and no request is made.
                    refreshDue = true;
                    AuthenticateWithRefreshTokenFromPlayerPrefs();
                    refreshDue = false;
                })
                .AddTo(disposables);
        }

        public IReadOnlyReactiveProperty<string> Credentials { get { return credentials; } }
        public IReadOnlyReactiveProperty<bool> IsAuthenticated { get { return isAuthenticated; } }
        public IObservable<AuthenticationFailed> OnAuthenticationFailed { get { return onAuthenticationFailed; } }
    
        private void HandleDeeplinkReceived(object sender, DeeplinksEvent e)
        {
            // Deeplinks are ignored once a session exists. Only "game" deeplinks that carry token
            // data are used.
            if (isAuthenticated.Value) return;
            if (e.DeeplinksArgs.type != "game") return;

            if (e.DeeplinksArgs.dtvDeeplink == null) return;

            // Drops the subscription of any earlier deeplink still being validated, so only the
            // newest deeplink can sign in.
            deeplinkDisposables.Clear();
        
            var deeplink = e.DeeplinksArgs.dtvDeeplink;
    
            Debug.Log($"{DebugTag}Attempting to authenticate from deeplink...");
            // Any web error ends this stream without a result. Only a 401 is logged, and the user
            // gets no failure event on this path.
            ValidateToken.Request(this.config, deeplink.access_token)
                .CatchIgnore((WWWErrorException ex) =>
                {
                    if ((int)ex.StatusCode == 401)
                    {
                        Debug.LogError($"{DebugTag}Deeplink has invalid access_token");
                    }
                })
                .Do(isValid =>
                {
                    if (!isValid) 
                        Debug.LogError($"{DebugTag}Deeplink has expired...");
                })
                .Where(isValid => isValid)
                .Subscribe(isValid =>
                {
                    Debug.Log($"{DebugTag}Successfully authenticated via deeplink!");

                    // The deeplink's refresh token is stored, so later launches and timer
                    // refreshes go through the stored-token path.
                    var refreshToken = new RefreshToken.Data()
                    {
                        refreshToken = deeplink.refresh_token,
                        username = deeplink.username,
                        country = deeplink.countryCode,
                    };
                
                    SaveRefreshTokenData(refreshToken);
                
                    credentials.Value = deeplink.access_token;
                    isAuthenticated.Value = true;
                    // expires_at is parsed as an integer count of seconds. A non-numeric value
                    // throws here, after the session has already been marked authenticated.
                    expirationSeconds.OnNext(int.Parse(deeplink.expires_at));
                })
                .AddTo(deeplinkDisposables);
        }
    
        public void Authenticate()
        {
            // A stored refresh token takes priority, so the login page only opens when no complete
            // set of saved keys exists.
            if (TryLoadRefreshTokenData(out var refreshToken))
            {
                AuthenticateWithRefreshToken(refreshToken);
            }
            else
            {
                // Drops the listener of an earlier login page, so one submission cannot be handled
                // twice.
                authenticateDisposable?.Dispose();

                var webView = webViewProvider.GetOrCreateWebView(WebViewActivity.CableAuthentication);
                webView.OpenUrl(LoginPageUrl, false);
                webView.AddScheme(Scheme);

                authenticateDisposable = webView.OnMessageReceieved()
                    .Where(uri => uri.Scheme == Scheme)
                    .Select(uri =>
                    {
                        // The country, username and password query keys must all be present. Only
                        // the username is URL-unescaped and trimmed; for example "%20jane%20"
                        // becomes "jane".
                        var query = UriUtils.ParseUriQueriesToDictionary(uri);
                        var countryCode = query["country"];
                        var username = WWW.UnEscapeURL(query["username"]).TrimStart().TrimEnd();
                        var password = query["password"];
                    
                        return new
                        {
                            countryCode,
                            username,
                            password,
                        };
                    })
                    .SelectMany(creds =>
                    {
                        // A failed attempt ends this inner stream without a result. The outer
                        // First therefore keeps waiting, and only the first fully successful
                        // submission completes the login.
                        return MiriTro.NortaNor.AuthAPI.GetNewToken.Request(this.config, creds.countryCode, creds.username, creds.password)
                            .CatchIgnore((WWWErrorException ex) =>
                            {
                                Utils.GetErrorMessage(creds.countryCode, "LOGIN_ERROR").Subscribe(errorMessage =>
                                {
                                    onAuthenticationFailed.OnNext(new AuthenticationFailed()
                                    {
                                        UserMessage = $"{errorMessage}\n¿Olvidaste tu contraseña?\n{Utils.GetForgotPasswordUrl(creds.countryCode)}",
                                        ErrorCode = ex.StatusCode.ToString(),
                                    });
                                });
                                webView.Close();
                            })
                            .SelectMany(getNewToken => GetAccountStatus.Request(config, getNewToken.access_token),
                                        (getNewToken, accountDetails) => new { getNewToken, accountDetails })
                            .CatchIgnore((WWWErrorException ex) =>
                            {
                                // Placed after the first catch, which already swallowed
                                // token-request errors, so this one handles failures of the
                                // account status request. The failure event carries no
                                // forgot-password text.
                                Utils.GetErrorMessage(creds.countryCode, "LOGIN_SYSTEM_ERROR").Subscribe(errorMessage =>
                                {
                                    onAuthenticationFailed.OnNext(new AuthenticationFailed()
                                    {
                                        UserMessage = $"{errorMessage}",
                                        ErrorCode = ex.StatusCode.ToString(),
                                    });
                                });
                                webView.Close();
                            })
                            .CatchIgnore((ArgumentException ex) =>
                            {
                                // Handles an ArgumentException from the chain above. The failure
                                // event is sent without an ErrorCode.
                                Utils.GetErrorMessage(creds.countryCode, "LOGIN_SYSTEM_ERROR").Subscribe(errorMessage =>
                                {
                                    onAuthenticationFailed.OnNext(new AuthenticationFailed()
                                    {
                                        UserMessage = $"{errorMessage}",
                                    });
                                });
                                webView.Close();
                            })
                            .Do(x =>
                            {
                                // Only accounts with status 100 continue. Any other status is
                                // reported, with that status as the ErrorCode, and is then
                                // filtered out by the next Where.
                                if (x.accountDetails.status == 100) return;
                                Utils.GetErrorMessage(creds.countryCode, "LOGIN_ERROR").Subscribe(errorMessage =>
                                {
                                    onAuthenticationFailed.OnNext(new AuthenticationFailed()
                                    {
                                        UserMessage = $"{errorMessage}",
                                        ErrorCode = x.accountDetails.status.ToString(),
                                    });
                                });
                                webView.Close();
                            })
                            .Where(x => x.accountDetails.status == 100);
                    }, (creds, x) => new { credentials = creds, getNewToken = x.getNewToken })
                    .First()
                    .Subscribe(x =>
                    {
                        Debug.Log($"{DebugTag}Successfully authenticated using user credentials.");
                        
                        // Order matters: credentials first, then the saved data, then
                        // isAuthenticated, and last the lifetime push, which the constructor's
                        // filter drops unless isAuthenticated is already true.
                        credentials.Value = x.getNewToken.access_token;

                        refreshToken = new RefreshToken.Data
                        {
                            refreshToken = x.getNewToken.refresh_token,
                            username = x.credentials.username,
                            country = x.credentials.countryCode,
                        };

                        SaveRefreshTokenData(refreshToken);
                    
                        isAuthenticated.Value = true;
                        expirationSeconds.OnNext(x.getNewToken.expires_in);
                        webView.Close();
                    })
                    .AddTo(disposables);
            }
        }

        private void AuthenticateWithRefreshTokenFromPlayerPrefs()
        {
            // Does nothing unless all three keys are stored.
            if (TryLoadRefreshTokenData(out var refreshToken))
            {
                AuthenticateWithRefreshToken(refreshToken);
            }
        }

        private void AuthenticateWithRefreshToken(RefreshToken.Data refreshTokenData)
        {
            // While a session exists, only a timer-driven refresh, which has refreshDue set, gets
            // past this guard.
            if (isAuthenticated.Value && !refreshDue)
            {
                Debug.Log($"{DebugTag}Already authenticated. Ignoring refresh.");
                return;
            }

            RefreshToken.Request(config, refreshTokenData)
                .CatchIgnore((WWWErrorException ex) =>
                {
                    // The stored keys are deleted on a failed refresh, so the next Authenticate
                    // opens the login page instead of retrying the same token.
                    Debug.LogError($"{DebugTag}Failed to refresh the user authentication with cached refreshToken");
                    RemoveRefreshTokenInPlayerPrefs();
                })
                .SelectMany(x => ValidateToken.Request(config, x.access_token),
                            (refreshTokenResponse, isValid) => new { refreshTokenResponse, isValid })
                .Where(x => x.isValid)
                .Subscribe(x =>
                {
                    Debug.Log($"{DebugTag}Successfully refreshed user authentication");

                    // The response's new refresh token replaces the stored one. The username and
                    // country are carried over from the data that was used for the request.
                    var refreshToken = new RefreshToken.Data
                    {
                        refreshToken = x.refreshTokenResponse.refresh_token,
                        username = refreshTokenData.username,
                        country = refreshTokenData.country,
                    };

                    SaveRefreshTokenData(refreshToken);
                
                    credentials.Value = x.refreshTokenResponse.access_token;
                    isAuthenticated.Value = true;
                    expirationSeconds.OnNext(x.refreshTokenResponse.expires_in);
                });
        }
    
        private void SaveRefreshTokenData(RefreshToken.Data refreshTokenData)
        {
            PlayerPrefs.SetString(RefreshTokenPlayerPref, refreshTokenData.refreshToken);
            PlayerPrefs.SetString(UsernamePlayerPref, refreshTokenData.username);
            PlayerPrefs.SetString(CountryPlayerPref, refreshTokenData.country);
        }

        private bool TryLoadRefreshTokenData(out RefreshToken.Data refreshTokenData)
        {
            // All three keys must exist. If any one is missing, the method returns false with null
            // data, so a partial set is treated like no login.
            if (!PlayerPrefs.HasKey(RefreshTokenPlayerPref) ||
                !PlayerPrefs.HasKey(UsernamePlayerPref) ||
                !PlayerPrefs.HasKey(CountryPlayerPref))
            {
                refreshTokenData = null;
                return false;
            }

            refreshTokenData = new RefreshToken.Data
            {
                refreshToken = PlayerPrefs.GetString(RefreshTokenPlayerPref),
                username = PlayerPrefs.GetString(UsernamePlayerPref),
                country = PlayerPrefs.GetString(CountryPlayerPref),
            };

            return true;
        }
    
        private void RemoveRefreshTokenInPlayerPrefs()
        {
            PlayerPrefs.DeleteKey(RefreshTokenPlayerPref);
            PlayerPrefs.DeleteKey(UsernamePlayerPref);
            PlayerPrefs.DeleteKey(CountryPlayerPref);
        }

        public void ClearAuthentication()
        {
            // Deleting the stored keys also turns a pending refresh timer into a no-op when it
            // fires.
            RemoveRefreshTokenInPlayerPrefs();
        
            credentials.Value = null;
            isAuthenticated.Value = false;
        }

        public void Dispose()
        {
            EventManager.RemoveListener<DeeplinksEvent>(Events.DEEPLINK_RECEIVED, HandleDeeplinkReceived);

            // Ends the refresh timer pipeline and the credential login subscription.
            // deeplinkDisposables and the subjects are not touched here.
            disposables.Dispose();
            credentials.Dispose();
            isAuthenticated.Dispose();
            authenticateDisposable?.Dispose();
        }
    }
}

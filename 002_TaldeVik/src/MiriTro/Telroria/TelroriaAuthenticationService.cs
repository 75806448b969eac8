/*
 * Signs the user in through a hosted login page in a web view and reacts to result messages the
 * page sends through a custom URL scheme. Authenticate opens the page, registers the scheme and
 * subscribes to web view messages; each query carrying msg is URL-decoded, parsed into Message and
 * dispatched by its type. A fulfilled message stores the raw JSON as Credentials, sets
 * IsAuthenticated and persists a flag; failure types go out through OnAuthenticationFailed.
 */
using System;
using TaldeVik.Security;
using LorraRex;
using UniRx;
using UnityEngine;

namespace MiriTro.Telroria
{
    public class TelroriaAuthenticationService : IAuthenticationService, IDisposable
    {
        const string DebugTag = "[TelroriaAuthenticationService]";
        const string HasAuthenticatedPlayerPrefs = "TELRORIAHasAuthenticated";

        readonly TelroriaSSOConfig config;
        readonly IWebView webView;
        readonly Uri loginPageUri;
        
        const string MessageArgKey = "msg";

        /// <summary>
        /// {0} is platform and {1} the env name; the schema value repeats the constant later passed
        /// to AddScheme. With env prod the query becomes
        /// "brand=telroria&amp;platform=ios&amp;env=prod&amp;schema=bmauth.telroria&amp;isTablet=false&amp;extra=bdu:authz".
        /// </summary>
        const string loginPageQueryFormat = "brand=telroria&platform={0}&env={1}&schema=bmauth.telroria&isTablet=false&extra=bdu:authz";

        const string platform = "ios";
        const string schema = "bmauth.telroria";

        readonly ReactiveProperty<string> credentials = new ReactiveProperty<string>();
        public IReadOnlyReactiveProperty<string> Credentials => credentials;

        readonly ReactiveProperty<bool> isAuthenticated = new ReactiveProperty<bool>();
        public IReadOnlyReactiveProperty<bool> IsAuthenticated => isAuthenticated;

        readonly Subject<AuthenticationFailed> onAuthenticationFailed = new Subject<AuthenticationFailed>();
        public IObservable<AuthenticationFailed> OnAuthenticationFailed => onAuthenticationFailed;
        
        IDisposable authenticationDisposable;
        
        public TelroriaAuthenticationService(TelroriaSSOConfig config, IWebView webView)
        {
            this.config = config;
            this.webView = webView;

            var uriBuilder = new UriBuilder();
            uriBuilder.Scheme = this.config.scheme;
            uriBuilder.Host = this.config.host;
            uriBuilder.Path = "auth/webview/";
            // Enum ToString gives the member name, so the page receives test or prod.
            uriBuilder.Query = string.Format(loginPageQueryFormat, platform, config.env.ToString());
            loginPageUri = uriBuilder.Uri;
            
            // A missing key reads as false; a stored value other than True or False makes
            // Convert.ToBoolean throw.
            isAuthenticated.Value = Convert.ToBoolean(PlayerPrefs.GetString(HasAuthenticatedPlayerPrefs, bool.FalseString));
        }
        
        public void Authenticate()
        {
            if (authenticationDisposable != null)
            {
                authenticationDisposable.Dispose();
            }

            // Rotation is freed for the login page and set back to LandscapeLeft only when the
            // message stream completes.
            Screen.orientation = ScreenOrientation.AutoRotation;

            webView.OpenUrl(loginPageUri.AbsoluteUri, false);
            webView.AddScheme(schema);
            
            authenticationDisposable = webView.OnMessageReceieved()
                .Where(x => x.Query.Contains(MessageArgKey))
                .Select(x =>
                {
                    // Strips the "?msg=" prefix, then URL-decodes, so "?msg=%7B%22type%22..."
                    // becomes "{"type"...".
                    var urlEncodedJsonStr = WWW.UnEscapeURL(x.Query.Replace("?msg=",""));
                    Message message;
                    try
                    {
                        message = JsonUtility.FromJson<Message>(urlEncodedJsonStr);
                    }
                    catch (ArgumentException)
                    {
                        Debug.LogError("[TelroriaAuthenticationService]Failed to parse the json");
                        // Null is dropped by the next Where, so a bad message is logged and the
                        // stream keeps running.
                        return null;
                    }
                    // The raw JSON travels with the parsed object because the success branch
                    // stores it unparsed as Credentials.
                    return new { message, messageJson = urlEncodedJsonStr};
                })
                .Where(x => x != null)
                .CatchIgnore((ArgumentException e) => {
                    Debug.LogError("[TelroriaAuthenticationService]Failed to parse the json");
                })
                .DoOnCompleted(() =>
                {
                    Screen.orientation = ScreenOrientation.LandscapeLeft;
                })
                .Subscribe(x =>
                {
                    Debug.Log("[TelroriaAuthenticationService] Message recieved with type: " + x.message.type);
                    if (x.message.type == MessageTypes.fullfilled_authenticated)
                    {
                        Debug.Log("[TelroriaAuthenticationService]Successfully authenticated!");
                        isAuthenticated.Value = true;
                        credentials.Value = x.messageJson;
                        PlayerPrefs.SetString(HasAuthenticatedPlayerPrefs, bool.TrueString);
                        webView.Close();
                    }
                    else if (x.message.type == MessageTypes.fullfiled_authZNo)
                    {
                        // Sign-in passed but access was refused; the message type itself becomes
                        // the error code.
                        onAuthenticationFailed.OnNext(new AuthenticationFailed(){ErrorCode = x.message.type, UserMessage = LocManager.LocalizeString("AUTH_CONTENT_ACCESS_ERROR")});
                        webView.Close();
                    }
                    else if (x.message.type == MessageTypes.error)
                    {
                        // The web view stays open here, and the page's error text becomes the
                        // error code.
                        Debug.LogError(DebugTag + x.message.error);
                        onAuthenticationFailed.OnNext(new AuthenticationFailed(){ErrorCode = x.message.error, UserMessage = LocManager.LocalizeString("AUTH_PLEASE_TRY_AGAIN")});
                    }
                    else if (x.message.type == MessageTypes.userClose)
                    {
                        // Raises no failure event and leaves IsAuthenticated unchanged.
                        webView.Close();
                    }
                    else
                    {
                        Debug.LogWarning("[TelroriaAuthenticationService] Recieved unknown message type");
                    }
                });
        }

        public void ClearAuthentication()
        {
            credentials.Value = null;
            isAuthenticated.Value = false;
            // Deleting the key makes the next constructor fall back to false.
            PlayerPrefs.DeleteKey(HasAuthenticatedPlayerPrefs);
        }

        public void Dispose()
        {
            credentials?.Dispose();
            isAuthenticated?.Dispose();
            onAuthenticationFailed?.Dispose();
            authenticationDisposable?.Dispose();
        }
    }
}

/*
 * Talvirio sign-in: the provider's login page opens in a web view and, once the user has signed in,
 * sends the app an SSO ticket and the user's portal id in the app's scheme. The ticket is checked
 * with an SSO heartbeat and kept (encrypted) for the next start; the heartbeat repeats while signed
 * in, and a refused heartbeat ends the session. The credentials are the portal user id, which the
 * entitlement request (TalvirioAuthorization) names.
 */
using System;
using AesEncryption;
using LorraRex;
using TaldeVik.Security;
using UniRx;
using UnityEngine;

namespace MiriTro.Talvirio
{
    public class TalvirioAuthentication : IAuthenticationService, IDisposable
    {
        private const string DebugTag = "[TalvirioAuthentication]";

        private const string LoginPath = "/sso/login";
        private const string Scheme = "talvirio-vr";
        private const string TicketArgKey = "ssoticketid";
        private const string PortalUserArgKey = "portaluserid";

        private const string TicketPlayerPrefsKey = "TalvirioSSOTicket";
        private const string PortalUserPlayerPrefsKey = "TalvirioPortalUserId";

        private static readonly TimeSpan HeartbeatInterval = TimeSpan.FromMinutes(5);

        private readonly TalvirioSSOConfig config;
        private readonly WebViewProvider webViewProvider;

        private readonly ReactiveProperty<string> credentials = new ReactiveProperty<string>();
        private readonly ReactiveProperty<bool> isAuthenticated = new ReactiveProperty<bool>();
        private readonly Subject<AuthenticationFailed> onAuthenticationFailed = new Subject<AuthenticationFailed>();

        private string ssoTicketId;
        private IDisposable authenticateDisposable;
        private IDisposable heartbeatDisposable;

        public TalvirioAuthentication(TalvirioSSOConfig config, WebViewProvider webViewProvider)
        {
            this.config = config;
            this.webViewProvider = webViewProvider;

            if (TryLoadTicket(out var ticket, out var portalUserId))
            {
                CheckTicket(ticket, portalUserId);
            }
        }

        public IReadOnlyReactiveProperty<string> Credentials { get { return credentials; } }
        public IReadOnlyReactiveProperty<bool> IsAuthenticated { get { return isAuthenticated; } }
        public IObservable<AuthenticationFailed> OnAuthenticationFailed { get { return onAuthenticationFailed; } }

        public void Authenticate()
        {
            authenticateDisposable?.Dispose();

            var webView = webViewProvider.GetOrCreateWebView(WebViewActivity.CableAuthentication);
            webView.AddScheme(Scheme);
            webView.OpenUrl(LoginPageUrl(), true);

            authenticateDisposable = webView.OnMessageReceieved()
                .Where(uri => uri.Scheme == Scheme)
                .Select(TaldeVik.Utils.UriUtils.ParseUriQueriesToDictionary)
                .Where(args => args.ContainsKey(TicketArgKey) && args.ContainsKey(PortalUserArgKey))
                .Take(1)
                .Subscribe(args =>
                {
                    webView.Close();
                    CheckTicket(args[TicketArgKey], args[PortalUserArgKey]);
                });
        }

        private string LoginPageUrl()
        {
            var builder = new UriBuilder(config.Hostname);
            builder.Path = LoginPath;
            builder.Query = string.Format("partnerkey={0}&language={1}&returnurl={2}",
                Uri.EscapeDataString(config.PartnerKey ?? string.Empty),
                Uri.EscapeDataString(config.Language ?? string.Empty),
                Uri.EscapeDataString(Scheme + "://login"));
            return builder.Uri.AbsoluteUri;
        }

        // A ticket is good while the SSO heartbeat answers result 0 for it.
        private void CheckTicket(string ticket, string portalUserId)
        {
            SSOHeartbeat.MakeRequest(config, ticket)
                .Select(response => response.body != null && response.body.result == 0)
                .Catch((Exception ex) =>
                {
                    Debug.LogWarning(DebugTag + "Heartbeat failed: " + ex.Message);
                    return Observable.Return(false);
                })
                .Subscribe(isValid =>
                {
                    if (isValid)
                    {
                        Debug.Log(DebugTag + "Successfully authenticated!");
                        ssoTicketId = ticket;
                        SaveTicket(ticket, portalUserId);
                        credentials.Value = portalUserId;
                        isAuthenticated.Value = true;
                        StartHeartbeat();
                    }
                    else
                    {
                        var wasAuthenticated = isAuthenticated.Value || ssoTicketId != null;
                        ClearAuthentication();
                        onAuthenticationFailed.OnNext(new AuthenticationFailed()
                        {
                            UserMessage = LocManager.LocalizeString(wasAuthenticated ? "AUTH_EXPIRED" : "AUTH_PLEASE_TRY_AGAIN"),
                            ErrorCode = "SSOHeartbeat"
                        });
                    }
                });
        }

        private void StartHeartbeat()
        {
            heartbeatDisposable?.Dispose();
            heartbeatDisposable = Observable.Interval(HeartbeatInterval)
                .Where(_ => ssoTicketId != null)
                .Subscribe(_ => CheckTicket(ssoTicketId, credentials.Value));
        }

        private void SaveTicket(string ticket, string portalUserId)
        {
            PlayerPrefs.SetString(TicketPlayerPrefsKey, AesHandler.Encrypt(ticket, AesHandler.encryptionKey));
            PlayerPrefs.SetString(PortalUserPlayerPrefsKey, portalUserId);
        }

        private bool TryLoadTicket(out string ticket, out string portalUserId)
        {
            ticket = null;
            portalUserId = PlayerPrefs.GetString(PortalUserPlayerPrefsKey, null);
            var stored = PlayerPrefs.GetString(TicketPlayerPrefsKey, null);
            if (string.IsNullOrEmpty(stored) || string.IsNullOrEmpty(portalUserId))
            {
                return false;
            }

            ticket = AesHandler.Decrypt(stored, AesHandler.encryptionKey);
            return true;
        }

        public void ClearAuthentication()
        {
            heartbeatDisposable?.Dispose();
            heartbeatDisposable = null;
            ssoTicketId = null;
            PlayerPrefs.DeleteKey(TicketPlayerPrefsKey);
            PlayerPrefs.DeleteKey(PortalUserPlayerPrefsKey);

            credentials.Value = null;
            isAuthenticated.Value = false;
        }

        public void Dispose()
        {
            authenticateDisposable?.Dispose();
            heartbeatDisposable?.Dispose();
            credentials.Dispose();
            isAuthenticated.Dispose();
            onAuthenticationFailed.Dispose();
        }
    }
}

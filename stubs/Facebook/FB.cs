// Stand-in for the Facebook SDK for Unity (Facebook.Unity): Init with an app id brings the SDK up;
// the login dialog signs in the account FacebookAccounts.SignInAccount names (test code or the host
// tells it who; none means the person cancels) and issues an access token for it; LogOut forgets the
// token. App events are kept in a list, as an analytics sink.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        string RawResult { get; }
    }

    public interface ILoginResult : IResult
    {
    }

    public interface IAccessTokenRefreshResult : IResult
    {
    }

    class Result : ILoginResult, IAccessTokenRefreshResult
    {
        public string Error { get; set; }
        public bool Cancelled { get; set; }
        public string RawResult { get; set; }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }
        public string TokenString { get; internal set; }
        public string UserId { get; internal set; }
        public IEnumerable<string> Permissions { get; internal set; }
        public DateTime ExpirationTime { get; internal set; }
    }

    public class AppEvent
    {
        public string Name;
        public float? ValueToSum;
        public Dictionary<string, object> Parameters;
    }

    public static class FB
    {
        /// <summary>Every LogAppEvent call, in order.</summary>
        public static readonly List<AppEvent> LoggedEvents = new List<AppEvent>();

        static FB()
        {
            UnityEngine.EngineLoop.ResetHooks += () =>
            {
                LoggedEvents.Clear();
                IsInitialized = false;
                AccessToken.CurrentAccessToken = null;
                FacebookAccounts.SignInAccount = null;
            };
        }

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        /// <summary>Brings the SDK up for an app id and calls onInitComplete; without an app id it stays down.</summary>
        public static void Init(string appId, bool cookie = true, bool logging = true, bool status = true,
            bool xfbml = false, bool frictionlessRequests = false, string authResponse = null,
            string javascriptSDKLocale = "en_US", InitDelegate onInitComplete = null)
        {
            if (string.IsNullOrEmpty(appId))
            {
                UnityEngine.Debug.LogWarning("[FB] Init without an app id.");
                return;
            }
            IsInitialized = true;
            if (onInitComplete != null) onInitComplete();
        }

        /// <summary>The login dialog: signs in FacebookAccounts.SignInAccount, or is cancelled when none is set.</summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            var result = new Result();
            var account = FacebookAccounts.SignInAccount;
            if (!IsInitialized)
            {
                result.Error = "The Facebook SDK is not initialized.";
            }
            else if (account == null)
            {
                result.Cancelled = true;
                result.RawResult = "{\"cancelled\":true}";
            }
            else
            {
                var token = FacebookAccounts.Issue(account, permissions);
                AccessToken.CurrentAccessToken = token;
                result.RawResult = FacebookAccounts.TokenJson(token);
            }
            if (callback != null) callback(result);
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        public static void ActivateApp()
        {
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            LoggedEvents.Add(new AppEvent { Name = logEvent, ValueToSum = valueToSum, Parameters = parameters });
        }

        public static class Mobile
        {
            public static void RefreshCurrentAccessToken(FacebookDelegate<IAccessTokenRefreshResult> callback)
            {
                var current = AccessToken.CurrentAccessToken;
                var result = new Result();
                if (current == null)
                {
                    result.Error = "No one is logged in.";
                }
                else
                {
                    var account = new FacebookAccount { Id = current.UserId };
                    AccessToken.CurrentAccessToken = FacebookAccounts.Issue(account, current.Permissions);
                    result.RawResult = FacebookAccounts.TokenJson(AccessToken.CurrentAccessToken);
                }
                if (callback != null) callback(result);
            }
        }
    }
}

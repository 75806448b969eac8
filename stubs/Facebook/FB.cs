// Stand-in for the Facebook SDK for Unity (Facebook.Unity): the SDK never initializes and nobody
// is logged in here; app events are kept in a list, as an analytics sink.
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

    class FailedResult : ILoginResult, IAccessTokenRefreshResult
    {
        public string Error { get; set; }
        public bool Cancelled { get { return false; } }
        public string RawResult { get { return null; } }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; private set; }
        public string TokenString { get; private set; }
    }

    public class AppEvent
    {
        public string Name;
        public float? ValueToSum;
        public Dictionary<string, object> Parameters;
    }

    public static class FB
    {
        const string Unavailable = "Facebook is not available on this machine.";

        /// <summary>Every LogAppEvent call, in order.</summary>
        public static readonly List<AppEvent> LoggedEvents = new List<AppEvent>();

        static FB()
        {
            UnityEngine.EngineLoop.ResetHooks += () => LoggedEvents.Clear();
        }

        public static bool IsInitialized { get { return false; } }
        public static bool IsLoggedIn { get { return false; } }

        /// <summary>The SDK does not come up here, so onInitComplete is never called.</summary>
        public static void Init(string appId, bool cookie = true, bool logging = true, bool status = true,
            bool xfbml = false, bool frictionlessRequests = false, string authResponse = null,
            string javascriptSDKLocale = "en_US", InitDelegate onInitComplete = null)
        {
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            if (callback != null) callback(new FailedResult { Error = Unavailable });
        }

        public static void LogOut()
        {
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
                if (callback != null) callback(new FailedResult { Error = Unavailable });
            }
        }
    }
}

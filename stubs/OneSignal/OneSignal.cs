// Stand-in for the OneSignal Unity SDK: no push service is reachable here, so the device never
// gets a push token, is never subscribed and receives no notification; the app's wish to be
// subscribed is kept. OneSignalPush.MiniJSON serializes with Newtonsoft.Json.
using System;
using System.Collections.Generic;

namespace OneSignalPush.MiniJSON
{
    public static class Json
    {
        public static string Serialize(object obj)
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(obj);
        }
    }
}

public class OSSubscriptionState
{
    public bool userSubscriptionSetting;
    public string userId;
    public string pushToken;
    public bool subscribed;
}

public class OSSubscriptionStateChanges
{
    public OSSubscriptionState to;
    public OSSubscriptionState from;
}

public class OSPermissionState
{
    public int status;
}

public class OSPermissionStateChanges
{
    public OSPermissionState to;
    public OSPermissionState from;
}

public class OSEmailSubscriptionState
{
    public string emailUserId;
    public string emailAddress;
}

public class OSEmailSubscriptionStateChanges
{
    public OSEmailSubscriptionState to;
    public OSEmailSubscriptionState from;
}

public class OSPermissionSubscriptionState
{
    public OSPermissionState permissionStatus;
    public OSSubscriptionState subscriptionStatus;
}

public class OSNotificationPayload
{
    public string body;
    public Dictionary<string, object> additionalData;
}

public class OSNotification
{
    public OSNotificationPayload payload;
}

public class OSNotificationAction
{
    public string actionID;
}

public class OSNotificationOpenedResult
{
    public OSNotificationAction action;
    public OSNotification notification;
}

public class OneSignal
{
    public delegate void NotificationReceived(OSNotification notification);
    public delegate void NotificationOpened(OSNotificationOpenedResult result);

    public enum OSInFocusDisplayOption
    {
        None,
        InAppAlert,
        Notification
    }

    public class UnityBuilder
    {
        public string appID;
        public NotificationReceived notificationReceivedDelegate;
        public NotificationOpened notificationOpenedDelegate;

        public UnityBuilder HandleNotificationReceived(NotificationReceived inNotificationReceivedDelegate)
        {
            notificationReceivedDelegate = inNotificationReceivedDelegate;
            return this;
        }

        public UnityBuilder HandleNotificationOpened(NotificationOpened inNotificationOpenedDelegate)
        {
            notificationOpenedDelegate = inNotificationOpenedDelegate;
            return this;
        }

        public void EndInit()
        {
            builder = this;
        }
    }

    static UnityBuilder builder;
    static bool userSubscriptionSetting = true;

    public static OSInFocusDisplayOption inFocusDisplayType = OSInFocusDisplayOption.InAppAlert;

    public static event Action<OSPermissionStateChanges> permissionObserver;
    public static event Action<OSSubscriptionStateChanges> subscriptionObserver;
    public static event Action<OSEmailSubscriptionStateChanges> emailSubscriptionObserver;

    public static bool Initialized { get { return builder != null; } }

    public static UnityBuilder StartInit(string appID)
    {
        return new UnityBuilder { appID = appID };
    }

    public static void SetSubscription(bool enable)
    {
        userSubscriptionSetting = enable;
    }

    public static OSPermissionSubscriptionState GetPermissionSubscriptionState()
    {
        return new OSPermissionSubscriptionState
        {
            permissionStatus = new OSPermissionState(),
            subscriptionStatus = new OSSubscriptionState { userSubscriptionSetting = userSubscriptionSetting }
        };
    }

    public static void ClearOneSignalNotifications()
    {
    }

    /// <summary>There is no OneSignal user nor push token here: the callback gets nulls at once.</summary>
    public static void IdsAvailable(Action<string, string> inIdsAvailableDelegate)
    {
        if (inIdsAvailableDelegate != null) inIdsAvailableDelegate(null, null);
    }

    public static void PostNotification(Dictionary<string, object> data, Action<Dictionary<string, object>> inOnSuccess,
        Action<Dictionary<string, object>> inOnFailure)
    {
        if (inOnFailure != null) inOnFailure(new Dictionary<string, object> { { "error", "OneSignal is not available on this machine." } });
    }
}

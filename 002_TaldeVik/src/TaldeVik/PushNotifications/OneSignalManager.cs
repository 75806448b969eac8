/*
 * Implements the push-notification controller with the OneSignal Unity SDK. Initialize, run by
 * Zenject through IInitializable, starts the SDK with the configured app id, registers static
 * received and opened handlers, and attaches subscription, permission and email observers. Opened
 * notifications are turned into a deeplink argument object and raised as a DEEPLINK_RECEIVED
 * event, while received ones are only logged. Sending test or scheduled notifications and reading
 * the user id go through the SDK's IdsAvailable callback, and the scheduled form can embed a game
 * deeplink that the opened handler reads back.
 */
using OneSignalPush.MiniJSON;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace TaldeVik.PushNotifications
{
    public class OneSignalManager : IPushNotificationsController, IInitializable
    {
        public event Action onUserOptedIn;
        public event Action onUserOptedOut;

        /// <summary>
        /// Holds the id delivered to GetUserId's IdsAvailable callback; null until such a callback
        /// has run.
        /// </summary>
        private string userIdDebug;

        /// <summary>
        /// Turns the SDK subscription on; onUserOptedIn is raised later by the subscription
        /// observer, not here.
        /// </summary>
        public void SubscribeToPushNotification()
        {
            OneSignal.SetSubscription(true);
        }

        /// <summary>
        /// Attached in Initialize; raises onUserOptedIn only when the new state is subscribed, so a
        /// change to unsubscribed raises nothing and onUserOptedOut comes only from OptOut.
        /// </summary>
        private void OneSignal_subscriptionObserver(OSSubscriptionStateChanges stateChanges)
        {
            Debug.Log("[OneSignal] SUBSCRIPTION stateChanges.to.userId: " + stateChanges.to.userId);
            Debug.Log("[OneSignal] SUBSCRIPTION stateChanges.to.subscribed: " + stateChanges.to.subscribed);

            if (stateChanges.to.subscribed)
                onUserOptedIn?.Invoke();
        }

        /// <summary>
        /// Attached in Initialize for logging only; permission changes trigger no event.
        /// </summary>
        private void OneSignal_permissionObserver(OSPermissionStateChanges stateChanges)
        {
            Debug.Log("[OneSignal] PERMISSION stateChanges.from.status: " + stateChanges.from.status);
            Debug.Log("[OneSignal] PERMISSION stateChanges.to.status: " + stateChanges.to.status);
        }

        /// <summary>
        /// Logs the email user id and address before and after the change; nothing else reacts to
        /// it.
        /// </summary>
        private void OneSignal_emailSubscriptionObserver(OSEmailSubscriptionStateChanges stateChanges)
        {
            Debug.Log("[OneSignal] EMAIL stateChanges.from.status: " + stateChanges.from.emailUserId + ", " + stateChanges.from.emailAddress);
            Debug.Log("[OneSignal] EMAIL stateChanges.to.status: " + stateChanges.to.emailUserId + ", " + stateChanges.to.emailAddress);
        }

        /// <summary>
        /// Delegates are cached in static fields so repeated Initialize calls hand the SDK the same
        /// delegate instances instead of creating new ones.
        /// </summary>
        private static OneSignal.NotificationReceived _notificationReceivedCallback;

        private static OneSignal.NotificationOpened _notificationOpenedCallback;

        /// <summary>
        /// Copies the dictionary before masking so the caller's additionalData keeps the real
        /// access_token; for example {access_token: "abc", game_id: "7"} is logged as
        /// {"access_token":"***","game_id":"7"}.
        /// </summary>
        private static string ToLogString(Dictionary<string, object> data)
        {
            var safeData = new Dictionary<string, object>(data);
            if (safeData.ContainsKey("access_token"))
                safeData["access_token"] = "***";
            return Json.Serialize(safeData);
        }

        /// <summary>
        /// Only logs; a payload without additionalData ends early after a note.
        /// </summary>
        private static void HandleNotificationReceived(OSNotification notification)
        {
            OSNotificationPayload osNotificationPayload = notification.payload;
            var message = osNotificationPayload.body;
            var additionalData = osNotificationPayload.additionalData;

            if (additionalData == null)
            {
                Debug.Log("[OneSignal] [HandleNotificationReceived] Additional Data == null");
                return;
            }

            Debug.Log("[OneSignal] [HandleNotificationReceived] message " + message + ", additionalData: " + ToLogString(additionalData));
        }

        /// <summary>
        /// Runs when the user opens a notification; with no additionalData it returns before any
        /// deeplink object is created or any event is raised.
        /// </summary>
        private static void HandleNotificationOpened(OSNotificationOpenedResult result)
        {
            OSNotificationPayload osNotificationPayload = result.notification.payload;
            var message = osNotificationPayload.body;
            var actionId = result.action.actionID;
            var additionalData = osNotificationPayload.additionalData;

            Dictionary<string, string> linkValues = new Dictionary<string, string>();

            if (additionalData == null)
            {
                Debug.Log("[OneSignal] [HandleNotificationOpened] Additional Data == null");
                return;
            }

            Debug.Log("[OneSignal] [HandleNotificationOpened] message " + message + ", additionalData: " + ToLogString(additionalData));

            TaldeVik.Deeplinking.DeeplinksArgs data = ScriptableObject.CreateInstance<TaldeVik.Deeplinking.DeeplinksArgs>();

            // Each value is cast to string when copied, and the access_token value is masked only
            // in the log line, not in the copied map.
            foreach (var item in additionalData)
            {
                Debug.Log("[OneSignal] Adding " + item.Key + ", value: " + (item.Key == "access_token" ? "***" : item.Value.ToString()));

                if (!linkValues.ContainsKey(item.Key))
                    linkValues.Add(item.Key, (string)item.Value);
            }

            // if nothing in "link_type" was found, try to look for "type" instead.
            if (!linkValues.TryGetValue("link_type", out data.type))
                linkValues.TryGetValue("type", out data.type);

            // Every key absent from the payload leaves its field null, since TryGetValue sets the
            // out value to default on a miss. Example: the data map from SendLocalNotification,
            // {type: game, game_id: 42}, has no link_type, so type falls back to game, gameId
            // becomes 42 and all other fields stay null.
            linkValues.TryGetValue("game_id", out data.gameId);
            linkValues.TryGetValue("access_token", out data.authToken);
            linkValues.TryGetValue("friend_id", out data.friendId);
            linkValues.TryGetValue("team_id", out data.teamId);
            linkValues.TryGetValue("content_id", out data.contentId);
            linkValues.TryGetValue("channel", out data.channel);
            linkValues.TryGetValue("campaign", out data.campaign);

            // The filled DeeplinksArgs reaches EventManager's DEEPLINK_RECEIVED listeners wrapped
            // in a DeeplinksEvent.
            EventManager.Raise(Events.DEEPLINK_RECEIVED, null, new Deeplinking.DeeplinksEvent(data));
        }

        public bool AreNotificationsActivated()
        {
            // Reads the SDK's current subscription state directly, without going through
            // IdsAvailable.
            return OneSignal.GetPermissionSubscriptionState().subscriptionStatus.subscribed;
        }

        /// <summary>
        /// Always false, since this controller keeps no opt-out state.
        /// </summary>
        public bool IsOptedOut()
        {
            return false;
        }

        /// <summary>
        /// Only raises the event; the SDK subscription is left unchanged.
        /// </summary>
        public void OptOut()
        {
            onUserOptedOut?.Invoke();
        }

        public void ClearAllNotificationsBadges()
        {
            OneSignal.ClearOneSignalNotifications();
        }

        public void SendTestNotification()
        {
            // The body runs when the SDK delivers ids; a null push token means the device has no
            // registration, so nothing is posted.
            OneSignal.IdsAvailable((userId, pushToken) =>
            {
                if (pushToken != null)
                {
                    var notification = new Dictionary<string, object>();

                    Dictionary<string, string> contentDictionary = new Dictionary<string, string>();
                    contentDictionary.Add("en", "Test Message");

                    notification["contents"] = contentDictionary;
                    notification["include_player_ids"] = new List<string>() { userId };
                    // Scheduled 30 seconds ahead and written with the "U" universal full date/time
                    // format; the only recipient is this device's own player id.
                    notification["send_after"] = System.DateTime.Now.ToUniversalTime().AddSeconds(30).ToString("U");

                    OneSignal.PostNotification(notification,
                        (responseSuccess) =>
                        {
                            Debug.Log("[OneSignal] Notification posted successful! Delayed by about 30 secounds to give you time to press the home button to see a notification vs an in-app alert.\n" + Json.Serialize(responseSuccess));
                        },
                        (responseFailure) =>
                        {
                            Debug.Log("[OneSignal] Notification failed to post:\n" + Json.Serialize(responseFailure));
                        }
                    );
                }
                else
                {
                    Debug.Log("[OneSignal] ERROR: Device is not registered.");
                }
            });
        }

        /// <summary>
        /// Schedules a notification to this device through the SDK's post call rather than a local
        /// scheduler, with title and body placed under the "en" language key.
        /// </summary>
        public void SendLocalNotification(DateTime scheduledTime, string title, string body, string gameId = null)
        {
            OneSignal.IdsAvailable((userId, pushToken) =>
            {
                if (pushToken != null)
                {
                    var notification = new Dictionary<string, object>();

                    Dictionary<string, string> headersDictionary = new Dictionary<string, string>();
                    headersDictionary.Add("en", title);

                    Dictionary<string, string> contentDictionary = new Dictionary<string, string>();
                    contentDictionary.Add("en", body);

                    notification["headings"] = headersDictionary;
                    notification["contents"] = contentDictionary;

                    // A deeplink map with type game is attached only when a game id is given, and
                    // HandleNotificationOpened reads it back through its type fallback.
                    if (gameId != null)
                    {
                        Dictionary<string, string> deeplinkMap = new Dictionary<string, string>();
                        deeplinkMap.Add("type", "game");
                        deeplinkMap.Add("game_id", gameId);

                        notification["data"] = deeplinkMap;
                    }

                    notification["include_player_ids"] = new List<string>() { userId };

                    // The "U" format converts scheduledTime to UTC before formatting, treating a
                    // value of unspecified kind as local time.
                    notification["send_after"] = scheduledTime.ToString("U");

                    OneSignal.PostNotification(notification,
                        (responseSuccess) =>
                        {
                            Debug.Log("[OneSignal] Notification posted successful!" + Json.Serialize(responseSuccess));
                        },
                        (responseFailure) =>
                        {
                            Debug.Log("[OneSignal] Notification failed to post:\n" + Json.Serialize(responseFailure));
                        }
                    );
                }
                else
                {
                    Debug.Log("[OneSignal] ERROR: Device is not registered.");
                }
            });
        }

        /// <summary>
        /// The callback stores the id into userIdDebug, and the method returns the field as it
        /// stands once IdsAvailable returns, which is null if no callback has stored an id yet.
        /// </summary>
        public string GetUserId()
        {
            OneSignal.IdsAvailable((id, token) =>
            {
                userIdDebug = id;
            });

            return userIdDebug;
        }

        /// <summary>
        /// Called by Zenject after injection through the IInitializable binding in the installer.
        /// </summary>
        public void Initialize()
        {
            OneSignal.StartInit(TaldeVik.Configuration.ConfigurationManager.BuildConfiguration.OneSignalAppId)
                .HandleNotificationReceived(_notificationReceivedCallback ?? (_notificationReceivedCallback = HandleNotificationReceived))
                .HandleNotificationOpened(_notificationOpenedCallback ?? (_notificationOpenedCallback = HandleNotificationOpened))
                .EndInit();

            // Generates local notification withing the in-game app.
            // No longer required in iOS 10+, remove when other platforms support.
            OneSignal.inFocusDisplayType = OneSignal.OSInFocusDisplayOption.Notification;

            // Observers are attached after EndInit, and because their handlers are instance
            // methods they reference this instance.
            OneSignal.permissionObserver += OneSignal_permissionObserver;
            OneSignal.subscriptionObserver += OneSignal_subscriptionObserver;
            OneSignal.emailSubscriptionObserver += OneSignal_emailSubscriptionObserver;
        }
    }
}

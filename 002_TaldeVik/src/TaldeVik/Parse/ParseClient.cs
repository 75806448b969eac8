/*
 * Creates and caches an anonymous user and a device installation on the server, then adds
 * live-stream alert subscriptions and callsigns to that installation and sends the full lists
 * back. Each public entry point runs three steps in order: make sure a user exists, load the
 * installation from PlayerPrefs or create it, then merge the new items and PUT the update.
 * PlayerPrefs is the shared state, holding the user object id, the session token, the installation
 * JSON and the installation id. Every HTTP call goes through one GetResponse helper, which chooses
 * POST, PUT or GET and parses the JSON reply into the response type.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using UniRx;
using Zenject;
using LocalyticsUnity;
using TaldeVik.PushNotifications;
using TaldeVik.Configuration;

namespace TaldeVik.Parse
{
    public class ParseClient
    {
        /// <summary>
        /// Read when an installation is created or updated, to report whether notifications are on,
        /// so it must be injected before those calls run.
        /// </summary>
        [Inject]
        IPushNotificationsController pushNotificationsController;

        /// <summary>
        /// Request paths such as "users" are appended to this value with no separator added.
        /// </summary>
        private readonly string basePath;
        private readonly string appId;

        /// <summary>
        /// PlayerPrefs keys; the backup subscriptions entry is only ever reset to empty here, when
        /// a new installation is stored.
        /// </summary>
        const string ParseBackupSubscriptionsCache = "ParseBackupSubscriptionsCache";
        const string ParseInstallationCache = "ParseInstallationCache";
        const string ParseInstallationId = "ParseInstallationId";
        const string ParseSessionToken = "ParseSessionToken";
        const string ParseUserObjectId = "ParseUserObjectId";
        /// <summary>
        /// Every subscription built by CreateSubscriptionFromEntity gets this fixed notification
        /// type and provider.
        /// </summary>
        const string NotificationType = "live_stream_start";
        const string Fsgodata = "fsgodata";

        public ParseClient()
        {
            basePath = ConfigurationManager.BuildConfiguration.ParseServerPath;
            appId = ConfigurationManager.BuildConfiguration.ParseAppId;
        }


        /*
         * Public method
         */

        public IObservable<bool> AddSubscriptionsAndCallsigns(List<Subscription> subscriptions, string[] callsigns)
        {
            // Query syntax over observables chains with SelectMany, so each step starts only after
            // the previous one emits. The user step runs first so that a session token is stored
            // before the installation request reads it.
            return 
                from _ in CheckExistsOrCreateUser()
                from installation in GetCurrentInstallation()
                from __ in SubscribeAndCallsigns(subscriptions, new List<string>(callsigns), installation)
                select __;
        }

        public IObservable<bool> AddSubscription(Subscription subscription)
        {
            return 
                from _ in CheckExistsOrCreateUser()
                from installation in GetCurrentInstallation()
                from status in Subscribe(subscription, installation)
                select status;
        }

        public IObservable<bool> ContainSubscription(string entity)
        {
            // Skips the user check, and will create an installation if none is cached.
            // List.Contains uses Subscription equality, and building the probe through
            // CreateSubscriptionFromEntity gives it the same type and provider as stored entries.
            return GetCurrentInstallation().Select(installation => installation.subscriptions.Contains(CreateSubscriptionFromEntity(entity)));
        }

        public IObservable<bool> AddCallsigns(IEnumerable<string> callsigns)
        {
            return 
                from _ in CheckExistsOrCreateUser()
                from installation in GetCurrentInstallation()
                from result in AddCallsignsToInstallation(callsigns, installation)
                select result;
        }

        public Subscription CreateSubscriptionFromEntity(string entity)
        {
            // A null or empty entity becomes "error", so a built subscription always has an
            // entity.
            if (string.IsNullOrEmpty(entity))
                entity = "error";//a default for bad subs
            return new Subscription()
            {
                entity = entity,
                notificationType = NotificationType,
                provider = Fsgodata,
                expiration = null
            };
        }

        public IObservable<Installation> GetCurrentInstallation()
        {
            // GetString returns an empty string for a missing key, so empty here means no
            // installation has been saved yet.
            var installationCache = PlayerPrefs.GetString(ParseInstallationCache);
            if (!string.IsNullOrEmpty(installationCache))
                return Observable.Return(JsonUtility.FromJson<Installation>(installationCache));
            return CreateInstallation().Where(installation => installation != null);
        }

        private IObservable<bool> SubscribeAndCallsigns(List<Subscription> subscriptions, List<string> callsigns, Installation installation)
        {
            // Mutates the passed installation in place and skips duplicates. For example, stored
            // [A] plus input [A, B] becomes [A, B], and repeating the call sends the same lists.
            foreach (var subscription in subscriptions)
            {
                if (!installation.subscriptions.Contains(subscription))
                {
                    Debug.Log("Adding: " + subscription.entity);
                    installation.subscriptions.Add(subscription);
                }
                else
                {
                    Debug.Log("Already contains: " + subscription.entity);
                }
            }
            foreach (string callsign in callsigns)
            {
                if (!installation.callSigns.Contains(callsign))
                {
                    installation.callSigns.Add(callsign);
                }
            }
            // The whole merged lists are sent even when nothing new was added.
            return UpdateInstallation(installation);
        }

        private IObservable<bool> Subscribe(Subscription subscription, Installation installation)
        {
            if (!installation.subscriptions.Contains(subscription))
            {
                Debug.Log("Adding: " + subscription.entity);
                installation.subscriptions.Add(subscription);
            }
            else
            {
                Debug.Log("Already contains: " + subscription.entity);
            }

            return UpdateInstallation(installation);
        }

        private IObservable<bool> AddCallsignsToInstallation(IEnumerable<string> callsigns, Installation installation)
        {
            foreach (var callsign in callsigns)
            {
                if (!installation.callSigns.Contains(callsign))
                {
                    installation.callSigns.Add(callsign);
                }
            }
            return UpdateInstallation(installation);
        }

        IObservable<bool> CheckExistsOrCreateUser()
        {
            var user = PlayerPrefs.GetString(ParseUserObjectId);
            // A stored object id counts as an existing user, and nothing is checked with the
            // server.
            return !string.IsNullOrEmpty(user) ? 
                Observable.Return(true) : 
                CreateAnonymousUser().Select(newUser => newUser != null);
        }

        public IObservable<User> CreateAnonymousUser()
        {
            // Username and password are both set to the same "anonymous-" plus GUID value.
            var password = "anonymous-" + Guid.NewGuid();
            var user = new User()
            {
                username = password,
                password = password
            };
            var response = GetResponse<User, ParseResponse>("POST", "users", user);
            return response.Select(parseResponse =>
            {
                if (parseResponse == null)
                    return null;
                var objectId = parseResponse.objectId;
                var sessionToken = parseResponse.sessionToken;
                // Both values are required before anything is stored. Otherwise null is returned,
                // and the next call tries to create a user again.
                if (!string.IsNullOrEmpty(objectId) && !string.IsNullOrEmpty(sessionToken))
                {
                    PlayerPrefs.SetString(ParseUserObjectId, objectId);
                    PlayerPrefs.SetString(ParseSessionToken, sessionToken);
                    user.objectId = objectId;
                    user.sessionToken = sessionToken;

                    return user;
                }
                return null;
            });
        }
        string GetDeviceType()
        {
            // Every platform other than iPhone, the editor included, reports "android".
            var deviceType = "android";
            if (Application.platform == RuntimePlatform.Android)
                deviceType = "android";
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
                deviceType = "ios";

            return deviceType;
        }

        string GetFormFactor()
        {
            return !PlatformManager.DeviceIsTablet() ? "phone" : "tablet";
        }

        IObservable<Installation> CreateInstallation()
        {
            // The generated id is also stored on its own under ParseInstallationId once the server
            // accepts the installation.
            var installationId = "anonymous-install-" + Guid.NewGuid();
            var buildConfiguration = ConfigurationManager.BuildConfiguration;
            bool pushNotificationsEnabled;
            string localyticsId;

            // Read once at creation and sent as both the explicit and the implicit flag.
            pushNotificationsEnabled = pushNotificationsController.AreNotificationsActivated();
            localyticsId = Localytics.CustomerId;

            var installation = new Installation()
            {
                installationId = installationId,
                deviceType = GetDeviceType(),
                appIdentifier = buildConfiguration.BundleId,
                appVersion = buildConfiguration.BundleVersion,
                formFactor = GetFormFactor(),
                timeZone = TimeZone.CurrentTimeZone.StandardName,
                localeIdentifier = System.Globalization.CultureInfo.CurrentCulture.Name,
                localyticsId = localyticsId,
                pushNotificationsEnabled = pushNotificationsEnabled,
                implicitPushNotificationsEnabled = pushNotificationsEnabled
            };

            // Creation posts to the class path, while later updates PUT to "installations/" plus
            // the object id the server returns here.
            var response = GetResponse<Installation, ParseResponse>("POST", "classes/_Installation", installation);
            return response.Select(parseResponse =>
            {
                if (parseResponse == null)
                    return null;
                installation.objectId = parseResponse.objectId;

                if (!string.IsNullOrEmpty(installation.objectId))
                {

                    // The cache is written only when the server returned an object id, and the
                    // stored JSON keeps that id, which UpdateInstallation requires.
                    PlayerPrefs.SetString(ParseInstallationCache, JsonUtility.ToJson(installation));
                    PlayerPrefs.SetString(ParseInstallationId, installationId);

                    PlayerPrefs.SetString(ParseBackupSubscriptionsCache, String.Empty);

                    return installation;
                }
                return null;
            });
        }

        IObservable<bool> UpdateInstallation(Installation installation)
        {
            // An installation the server never accepted has no object id, so this returns false
            // without sending a request.
            if (!string.IsNullOrEmpty(installation.objectId))
            {
                bool pushNotificationsEnabled;
                string localyticsId;

                pushNotificationsEnabled = pushNotificationsController.AreNotificationsActivated();
                localyticsId = Localytics.CustomerId;

                // Only these fields are sent. appVersion comes from the cached installation, not
                // from the current build configuration.
                var update = new InstallationUpdate()
                {
                    appVersion = installation.appVersion,
                    pushNotificationsEnabled = pushNotificationsEnabled,
                    callSigns = installation.callSigns,
                    implicitPushNotificationsEnabled = pushNotificationsEnabled,
                    localyticsId = localyticsId,
                    subscriptions = installation.subscriptions
                };

                var response = GetResponse<InstallationUpdate, ParseResponse>("PUT", "installations/" + installation.objectId, update);
                // Any reply counts as success. The cache is rewritten with the mutated
                // installation, so the next GetCurrentInstallation returns the merged lists.
                return response.Select(parseResponse =>
                {
                    if (parseResponse == null)
                        return false;
                    PlayerPrefs.SetString(ParseInstallationCache, JsonUtility.ToJson(installation));
                    return true;
                });
            }
            return Observable.Return(false);
        }

        IObservable<bool> UpdateSession(string token)
        {
            if (!string.IsNullOrEmpty(token))
            {
                // Passing the token explicitly makes it override the one stored in PlayerPrefs.
                var response = GetResponse<ParseResponse>("users/me", token);
                return response.Select(parseResponse =>
                {
                    var objectId = parseResponse.objectId;
                    var sessionToken = parseResponse.sessionToken;
                    // The user id and token are stored only when the server echoes back the same
                    // token that was checked.
                    if (!string.IsNullOrEmpty(objectId) && !string.IsNullOrEmpty(sessionToken) && sessionToken.Equals(token))
                    {
                        PlayerPrefs.SetString(ParseUserObjectId, objectId);
                        PlayerPrefs.SetString(ParseSessionToken, sessionToken);
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                });
            }
            return Observable.Return(false);
        }

        IObservable<List<PlatformApp>> QueryPlatformApps()
        {
            return GetResponse<AppsResponse>("classes/fscom_Apps").
                    Select(response =>
                {
                    // A reply with no results yields an empty list, not null.
                    return response.results != null ? response.results : new List<PlatformApp>();
                });
        }

        IObservable<TResponse> GetResponse<TResponse>(string path, string token = null) where TResponse : class
        {
            // A GET carries no body, and the stored session token is used unless one is given.
            return GetResponse<object, TResponse>("GET", path, null, token);
        }

        IObservable<TResponse> GetResponse<TBody, TResponse>(string httpVerb, string path, TBody body, string token = null)
            where TBody : class
            where TResponse : class
        {
            var url = new Uri(basePath + path);

            // With no network, no request is made, and the observable emits a single null
            // response.
            if (Application.internetReachability == NetworkReachability.NotReachable)
                return Observable.Return(default(TResponse));

            var headers = new Dictionary<string, string>{
                {"Content-Type","application/json"},
                {"x-parse-application-id",appId}
            };

            // An explicit token wins, and the stored one is the fallback. Before a user exists,
            // neither is sent.
            if (!string.IsNullOrEmpty(token))
            {
                headers.Add("X-Parse-Session-Token", token);
            }
            else if (!string.IsNullOrEmpty(PlayerPrefs.GetString(ParseSessionToken)))
            {
                headers.Add("X-Parse-Session-Token", PlayerPrefs.GetString(ParseSessionToken));
            }

            // A null body is sent as zero bytes.
            byte[] postData = new byte[0];
            if (body != null)
            {
                postData = Encoding.UTF8.GetBytes(JsonUtility.ToJson(body));
            }

            // The verb is compared with Unity's "POST" and "PUT" constants, and any other string
            // falls through to GET.
            if (httpVerb == UnityWebRequest.kHttpVerbPOST)
            {
                return ObservableWWW.Post(url.ToString(), postData, headers).
                       Select(JsonUtility.FromJson<TResponse>);
            }
            else if (httpVerb == UnityWebRequest.kHttpVerbPUT)
            {
                var putUwr = UnityWebRequest.Put(url.ToString(), postData);
                foreach (var kvp in headers)
                {
                    putUwr.SetRequestHeader(kvp.Key, kvp.Value);
                }

                // Send returns the async operation. Where and First wait until it completes, and
                // only then is the reply text read and parsed.
                return putUwr.Send().AsObservable().
                       Where(operation => operation.isDone).
                       First().
                       Select(_ => putUwr.downloadHandler.text).
                       Select(JsonUtility.FromJson<TResponse>).
                       Finally(() => putUwr.Dispose());
            }
            else
            {
                return ObservableWWW.Get(url.ToString(), headers).
                       Select(JsonUtility.FromJson<TResponse>);
            }
        }
    }
}

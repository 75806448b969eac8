/*
 * Receives deeplinks from three sources and turns each into a DeeplinksArgs that is raised as
 * DEEPLINK_RECEIVED. The sources are the Branch session callback, extras on the Android launch
 * intent (read at Init and again on every resume), and, when OculusPlatformTools is enabled,
 * Oculus launch details at startup. Every source ends up in ExecuteActionFromMetadata. It takes a
 * string dictionary, picks the link type, fills the remaining fields through chains of fallback
 * keys, raises the event and then logs an analytics event. The first instance survives scene
 * loads, and later copies destroy themselves in Awake.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaldeVik.Analytics;
using TaldeVik.Configuration;
using Newtonsoft.Json.Linq;
using Oculus.Platform;
using Oculus.Platform.Models;
using UniRx;
using UnityEngine;
using Zenject;

namespace TaldeVik.Deeplinking
{
    public class BranchManager : MonoBehaviour
    {
        private const string DeeplinkIdentifier = "deeplink";
        public static BranchManager Instance { get; set; }
        /// <summary>
        /// Replaced with a new instance for every link that is processed, so it only ever holds the
        /// most recent deeplink.
        /// </summary>
        private static DeeplinksArgs deeplinksArgs;
        private static bool mainmenuAlreadyLoaded;
        [Inject] private IAnalyticsManager analytics;


        private void Awake()
        {
            // Only the first BranchManager becomes the singleton; it is detached from its parent
            // because DontDestroyOnLoad works on root objects.
            if (Instance == null)
            {
                Instance = this;
                transform.SetParent(null);
                DontDestroyOnLoad(gameObject);
            }
            else
            {
                DestroyImmediate(gameObject);
            }

            if (ConfigurationManager.BuildConfiguration.OculusPlatformTools)
            {
                // Initialization is asynchronous and starts here, in Awake.
                // CheckOculusArgsAtStartUp in Start reads launch details only if the platform
                // already reports initialized, and skips them otherwise.
                Oculus.Platform.Core.AsyncInitialize(ConfigurationManager.BuildConfiguration.PlatformAppID);
            }
        }

        private void Start()
        {
            Init();
            if (ConfigurationManager.BuildConfiguration.OculusPlatformTools)
            {
                CheckOculusArgsAtStartUp();
            }
        }

        public void Init()
        {
            Debug.Log("[Deeplink] Initialization");
            deeplinksArgs = ScriptableObject.CreateInstance<DeeplinksArgs>();

            // Branch delivers the opening link, or its absence, to BranchCallback.
            Branch.initSession(BranchCallback);
            
            CheckPushNotificationHasDeeplink();
            
            // EveryApplicationPause emits false on resume, so the intent extras are checked again
            // whenever the app returns to the foreground.
            Observable.EveryApplicationPause()
                .Where(isPause => !isPause) 
                .Subscribe(_ =>
                {
                    CheckPushNotificationHasDeeplink();
                });
                
        }

        /// <summary>
        /// Copies one extra as its toString text. Keys that are missing or empty are left out, so
        /// the TryGetValue fallbacks in ExecuteActionFromMetadata can reach alternate keys.
        /// Dictionary.Add throws on a duplicate key, so each key may be added only once per
        /// dictionary.
        /// </summary>
        void AddValue(Dictionary<string, string> dictionary, AndroidJavaObject bundle, string key)
        {
            var value = String.Empty;
            var androidJavaObject = bundle.Call<AndroidJavaObject>("get", key);
            if (androidJavaObject != null)
            {
                value = androidJavaObject.Call<string>("toString");
                Debug.Log("============== extra string for key: " + key);
            }

            if (!String.IsNullOrEmpty(value))
            {
                dictionary.Add(key, value);
            }
        }

        void AddValue(Dictionary<string, string> dictionary, System.Collections.IDictionary iDictionnary, string key)
        {
            var value = String.Empty;
            if (iDictionnary.Contains(key))
            {
                value = iDictionnary[key].ToString();
            }

            if (!String.IsNullOrEmpty(value))
            {
                dictionary.Add(key, value);
            }
        }

        private void CheckPushNotificationHasDeeplink()
        {
            try
            {
                // Reaches the current activity's launch intent and its extras bundle through JNI.
                var actClass = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
                var activity = actClass.GetStatic<AndroidJavaObject>("currentActivity");                
                var intent = activity.Call<AndroidJavaObject>("getIntent");
                var bundle = intent.Call<AndroidJavaObject> ("getExtras");
                var bundleDictionnary = new Dictionary<string, string>();
                if (bundle != null)
                {
                    AddValue(bundleDictionnary,bundle, "link_type");
                    AddValue(bundleDictionnary,bundle, "game_id");
                    AddValue(bundleDictionnary,bundle, "room_id");
                    AddValue(bundleDictionnary,bundle, "access_token");
                    AddValue(bundleDictionnary,bundle, "friend_id");
                    AddValue(bundleDictionnary,bundle, "type");
                    AddValue(bundleDictionnary,bundle, "~feature");
                    AddValue(bundleDictionnary,bundle, "$deeplink_path");
                    AddValue(bundleDictionnary,bundle, "content_id");
                    AddValue(bundleDictionnary,bundle, "channel");
                    AddValue(bundleDictionnary,bundle, "campaign");

                    // The extras were already copied into the dictionary. Replacing them with an
                    // empty Bundle stops the next resume check from processing the same link
                    // again.
                    intent.Call<AndroidJavaObject>("replaceExtras", new AndroidJavaObject("android.os.Bundle"));
                    ExecuteActionFromMetadata(bundleDictionnary);
                }
            }
            catch (Exception error)
            {
                // Any failure while reading the intent, or thrown back from
                // ExecuteActionFromMetadata, is logged here and not propagated.
                Debug.LogError("[Deeplink] " + error);
            }

            Debug.Log("[Deeplink] Checked if CheckPushNotificationHasDeeplink");
        }

        private void BranchCallback(BranchUniversalObject universalObject, BranchLinkProperties linkProperties,
            string error)
        {
            // Metadata is processed whenever an object is present, even if error is also set; the
            // error is only logged.
            if (universalObject != null)
            {
                if (error != null)
                {
                    Debug.LogError("[Deeplink] Oh no, something went wrong: " + error);
                }

                ExecuteActionDefinedIn(universalObject);
                
                Debug.Log("[Deeplink]  Branch initialization completed with a universalObject");
                Debug.Log("[Deeplink] Branch initialization completed with the following params linkProperties: " +
                               linkProperties.ToJsonString());
            }
            else
            {
                Debug.Log("No universal object in this branch link");
                Debug.Log("No universal object in this branch link: " + error);
                Debug.Log("No universal object in this branch link : " + linkProperties?.ToJsonString());
            }
        }

       
        /// <summary>
        /// Reads the link's custom metadata as a string dictionary and passes it on. With no object
        /// or no metadata, nothing is raised.
        /// </summary>
        private void ExecuteActionDefinedIn(BranchUniversalObject universalObject)
        {
            if (universalObject?.metadata != null)
            {
                var metadata = universalObject.metadata.GetCustomMetadata();
                Debug.Log("[Deeplink] metadata keys: " + string.Join(", ", metadata.Keys));
                ExecuteActionFromMetadata(metadata);
            }
            else
            {
                Debug.Log("[Deeplink] This branch link doesn't have any metadata.");
            }
        }

        private void ExecuteActionFromMetadata(Dictionary<string, string> metadata)
        {
            Debug.Log("[Deeplink] Got a deeplink with keys: " + string.Join(", ", metadata.Keys));
            // A new instance keeps fields from an earlier link from leaking into this one.
            deeplinksArgs = ScriptableObject.CreateInstance<DeeplinksArgs>();
            // TryGetValue sets type to null when a key is missing, so "type" wins and "link_type"
            // is tried only without it. For example, {"link_type":"game"} gives type "game". If
            // neither key is present, a "refresh_token" or "user_type" key makes the link
            // "AuthorizationOnly"; otherwise processing stops.
            if ((!metadata.TryGetValue("type", out deeplinksArgs.type)) &&
                (!metadata.TryGetValue("link_type", out deeplinksArgs.type)))
            {
                // checking if theres a dtvdeeplink and user type. In that case, set type and go forward
                if (metadata.ContainsKey("refresh_token") || metadata.ContainsKey("user_type"))
                {
                    deeplinksArgs.type = "AuthorizationOnly";
                    Debug.Log("[Deeplink] It's an authorzation deeplink, everything is fine.");
                }
                else
                {
                    Debug.Log("[Deeplink] deeplink doesn't include the link_type or is not a deeplink.");
                    return;
                }
            }

            // A type key that is present but empty also stops processing without raising anything.
            if (string.IsNullOrEmpty(deeplinksArgs.type))
            {
                return;
            }

            metadata.TryGetValue("game_id", out deeplinksArgs.gameId);
            metadata.TryGetValue("access_token", out deeplinksArgs.authToken);
            metadata.TryGetValue("friend_id", out deeplinksArgs.friendId);
            // "broadcastTeamID" takes priority over "team_id".
            if (!metadata.TryGetValue("broadcastTeamID", out deeplinksArgs.teamId))
            {
                metadata.TryGetValue("team_id", out deeplinksArgs.teamId);
            }

            // The content id comes from "~feature", then "$deeplink_path", then "content_id",
            // whichever is found first. Missing keys leave it null.
            if (!metadata.TryGetValue("~feature", out deeplinksArgs.contentId))
            {
                if (!metadata.TryGetValue("$deeplink_path", out deeplinksArgs.contentId))
                {
                    metadata.TryGetValue("content_id", out deeplinksArgs.contentId);
                }
            }

            // The "~"-prefixed Branch keys are preferred. The intent path only copies plain
            // "channel" and "campaign", so push links reach the fallbacks.
            if (!metadata.TryGetValue("~channel", out deeplinksArgs.channel))
            {
                metadata.TryGetValue("channel", out deeplinksArgs.channel);
            }
            if (!metadata.TryGetValue("~campaign", out deeplinksArgs.campaign))
            {
                metadata.TryGetValue("campaign", out deeplinksArgs.campaign);
            }

            // The "user_type" value is stored in tormetro_client_id.
            metadata.TryGetValue("user_type", out deeplinksArgs.tormetro_client_id);
         
            //checking if meta has dtvdeeplink values
            if (metadata.ContainsKey("refresh_token"))
            {
                // Built only when "refresh_token" is present. access_token is read again here, so
                // it matches authToken.
                deeplinksArgs.dtvDeeplink = new MiriTro.NortaNor.NortaNorDeeplink();
                metadata.TryGetValue("access_token", out deeplinksArgs.dtvDeeplink.access_token);
                metadata.TryGetValue("refresh_token", out deeplinksArgs.dtvDeeplink.refresh_token);
                metadata.TryGetValue("username", out deeplinksArgs.dtvDeeplink.username);
                metadata.TryGetValue("countryCode", out deeplinksArgs.dtvDeeplink.countryCode);
                metadata.TryGetValue("expires_at", out deeplinksArgs.dtvDeeplink.expires_at);
            }

            


            // The event is raised with a null sender before analytics runs, so an analytics
            // failure cannot suppress it.
            EventManager.Raise(Events.DEEPLINK_RECEIVED, null, new DeeplinksEvent(deeplinksArgs));
            Debug.Log("[Deeplink] Raised deeplink of type: " + deeplinksArgs.type);

            try
            {
                // Only non-null fields are attached. The generic string is built from the whole
                // args object.
                var analyticsEvent = new AnalyticsEvent("DeeplinksReceived");

                if (deeplinksArgs.gameId != null)
                    analyticsEvent.AddData("GameID", deeplinksArgs.gameId);

                if (deeplinksArgs.contentId != null)
                    analyticsEvent.AddData("VodID", deeplinksArgs.contentId);


                if (deeplinksArgs.type != null)
                    analyticsEvent.AddData("Context", deeplinksArgs.type);


                var genericStringVal = TaldeVik.Analytics.Attribute.GenerateGenericString(deeplinksArgs);

                if (genericStringVal != null)
                    analyticsEvent.AddData("GenericStringValue", genericStringVal);

                analytics.LogEvent(analyticsEvent);
            }
            catch (Exception)
            {
                // The exception is rethrown after logging. CheckPushNotificationHasDeeplink
                // catches and logs it, but the Branch and Oculus paths do not catch it.
                Debug.Log("[Deeplink] Can't save deeplinking analytics");
                throw;
            }
        }

        /// <summary>
        /// Acts only when the app was launched through a deeplink. DeeplinkMessage must be a JSON
        /// object whose values convert to strings; JObject.Parse throws on anything else.
        /// </summary>
        private void CheckOculusArgsAtStartUp()
        {
            if (Oculus.Platform.Core.IsInitialized())
            {
                // Returns the structure that gives details about why your Application was launched.
                LaunchDetails launchDetails =
                    new LaunchDetails(CAPI.ovr_ApplicationLifecycle_GetLaunchDetails());
                if (launchDetails.LaunchType == LaunchType.Deeplink)
                {
                    var metaDataString = launchDetails.DeeplinkMessage;
                    var json = JObject.Parse(metaDataString);
                    var metadata = json.ToObject<Dictionary<string, string>>();
                    ExecuteActionFromMetadata(metadata);
                }
            }
        }
    }
}

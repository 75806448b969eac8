using UnityEngine;
using System.Collections.Generic;
using TaldeVik.Services.VrInput;
using UnityEngine.Serialization;
using Sirenix.OdinInspector;
using Zenject;

namespace TaldeVik.Configuration
{
    [System.Serializable]
    [CreateAssetMenu(menuName = "Models/BuildConfiguration")]
    public class BuildConfiguration : ScriptableObject
    {
        [TitleAttribute("Build Configuration")]
        [TooltipAttribute("Name of the app on the phone and used to generate the name when making a build.")]
        public string ProductName; //Unity 'productName'
        [TooltipAttribute("Name of the package on the phone. Change it to avoid overlapping builds.")]
        public string BundleId; //Unity 'Identifier'
        public string iOSEnterpriseBundleId; //The iOS bundleId for Enterprise is different from the App Store's identifier
        public HeadsetType Hmd; //Unity 'Virtual Reality Supported'
        public string appleTeamID; //Unity 'Team ID'

        //App settings

        [FoldoutGroup("App Settings")]
        public Texture2D AppIcon;

        [FoldoutGroup("App Settings")]
        public Texture2D SplashScreen;

        [FoldoutGroup("App Settings")]
        public Texture2D MainMenuSkybox;

        [FoldoutGroup("App Settings")]
        public List<SplashscreenVideo> SplashscreenVideos;

        [FoldoutGroup("App Settings")]
        public Sprite ModeSelectBackground;

        [FoldoutGroup("App Settings")]
        public Sprite ModeSelectBrandLogo;

        [FoldoutGroup("App Settings")]
        public bool PersistCachedImages;

        [FoldoutGroup("App Settings")]
        public bool AllowPortraitMode;

        [FoldoutGroup("App Settings")]
        [TooltipAttribute("Overrides the Project Context scriptable objects installers")]
        public ScriptableObjectInstaller[] ProjectContextInstallers = new ScriptableObjectInstaller[] { };

        [FoldoutGroup("App Settings")]
        [TooltipAttribute("eg: \"Assets/Scenes/Taldevik.unity\"")]
        public string[] ScenesPath;

        //Build settings
        [TooltipAttribute("Overwrite or append to the build.")]
        [FoldoutGroup("Build Settings")]
        public bool OverwriteBuild;

        [TooltipAttribute("Build and execute the app.")]
        [FoldoutGroup("Build Settings")]
        public bool BuildAndRun;

        [FoldoutGroup("Build Settings")]
        public string BundleVersion;

        [FoldoutGroup("Build Settings")]
        public bool ReleaseBuild;

        [FoldoutGroup("Build Settings")]
        public bool ForceAuth;


        [HideInInspector]
        public string BuildBundleId
        {
            get { return BundleId; }
        }

        public static string BundleCode
        {
            get
            {
                var date = System.DateTime.UtcNow;
                return (date.Year * 10000 + date.Month * 100 + date.Day).ToString();
            }
        }

        //SDK Settings

        [FoldoutGroup("Backend Settings")]
        public string clientId;
        private readonly string ServerUrlPlayerPrefsKey = "ServerUrl";
        [FoldoutGroup("Backend Settings")]
        public string serverUrl;
        private readonly string ClientIdPlayerPrefsKey = "ClientId";
        private readonly string ApiVersionPlayerPrefsKey = "ApiVersion";
        [FoldoutGroup("Backend Settings")]
        public string apiVersion;
        [FoldoutGroup("Backend Settings")]
        public string DefaultAuthToken;
        [FoldoutGroup("Backend Settings")]
        [TooltipAttribute("eg \"brilarengo\"")]
        public string IdentityProvider;

        [FoldoutGroup("Backend Settings")]
        public DataSourceMode DataSourceMode;
        [FoldoutGroup("Backend Settings")]
        public DataSourceMode EventSourceMode;

        //Analytics
        [FormerlySerializedAs("IdentityPoolId")]
        [FoldoutGroup("Analytics")]
        public string AmazonAnalyticsIdentityPoolId;
        [FormerlySerializedAs("ProdAppId")]
        [FoldoutGroup("Analytics")]
        public string AmazonAnalyticsProdAppId;
        [FormerlySerializedAs("DevAppId")]
        [FoldoutGroup("Analytics")]
        public string AmazonAnalyticsDevAppId;

        [FoldoutGroup("Analytics")]
        public string MixpanelAppId;

        //Localization
        [FoldoutGroup("Localization")]
        public bool ForceLanguage;
        [FoldoutGroup("Localization")]
        public List<SystemLanguage> SupportedLanguage;
        [FoldoutGroup("Localization")]
        public SystemLanguage DefaultLanguage;
        [FoldoutGroup("Localization")]
        public string CultureInfoNameOverride;

        //Android
        [FilePath(ParentFolder = "Assets/Plugins/Android/Manifests/", Extensions = "xml")]
        [InfoBox("Manifests must be under Plugins\\Android\\Manifests\\.", InfoMessageType.Info)]
        [FoldoutGroup("Android Settings")]
        public string AndroidManifest;


        [FilePath(ParentFolder = "Assets/Plugins/Android/Keystores/", Extensions = "keystore")]
        [InfoBox("Keystores must be under Plugins\\Android\\Keystores\\.", InfoMessageType.Info)]
        [FoldoutGroup("Android Settings")]
        public string Keystore;

        [FoldoutGroup("Android Settings")]
        public string KeystoreAlias;

        [FoldoutGroup("Android Settings")]
        public string KeystorePassword;

        //Multiplayer
        [ToggleGroup("Multiplayer")]
        public bool Multiplayer;

        [ToggleGroup("Multiplayer")]
        public string MultiplayerVersion;

        [ToggleGroup("Multiplayer")]
        public bool CustomizationEnabled;
        
        [ToggleGroup("Multiplayer")]
        public bool DeeplinkInvitesEnabled;

        //BranchIO
        [ToggleGroup("Branchio")]
        public bool Branchio;

        [ToggleGroup("Branchio")]
        public bool OverwriteClientIdForDeeplink;
        [ToggleGroup("Branchio")]
        public string ClientIdOverwrite;

        [ToggleGroup("Branchio")]
        public string BranchApiKey;
        [ToggleGroup("Branchio")]
        public string BranchLink;

        [ToggleGroup("Localytics")]
        public bool Localytics;
        [ToggleGroup("Localytics")]
        [SerializeField]
        private string LocalyticsKeyIOS; //Note: Localytics does not make any distinction in the development or production environment
        [ToggleGroup("Localytics")]
        [SerializeField]
        private string LocalyticsKeyAndroid;
        [ToggleGroup("Localytics")]
        public string LocalyticsServerId;


        [HideInInspector]
        public string LocalyticsApiKey
        {
            get
            {
#if UNITY_IOS
                return LocalyticsKeyIOS;
#else
                return LocalyticsKeyAndroid;
#endif
            }
        }

        [ToggleGroup("OneSignal")]
        public bool OneSignal;
        [ToggleGroup("OneSignal")]
        public string OneSignalAppId;

        [ToggleGroup("Facebook")]
        public bool Facebook;
        [ToggleGroup("Facebook")]
        public string FacebookAppId;

        [ToggleGroup("Parse")]
        public bool Parse;
        [ToggleGroup("Parse")]
        public string ParseServerPath;
        [ToggleGroup("Parse")]
        public string ParseAppId;
        [ToggleGroup("Parse")]
        public string ParseServerPathQA;
        [ToggleGroup("Parse")]
        public string ParseAppIdQA;

        [HideInInspector]
        public string ServerUrl
        {
            get
            {
                var serverUrl = PlayerPrefs.GetString(ServerUrlPlayerPrefsKey);
                if(string.IsNullOrEmpty(serverUrl))
                {
                    serverUrl = this.serverUrl;
                }
                return serverUrl;
            }
            set
            {
                PlayerPrefs.SetString(ServerUrlPlayerPrefsKey, value);
                serverUrl = value;
            }
        }

        [HideInInspector]
        public string ClientId
        {
            get
            {
                var clientId = PlayerPrefs.GetString(ClientIdPlayerPrefsKey);
                if(string.IsNullOrEmpty(clientId))
                {
                    clientId = this.clientId;
                }
                return clientId;
            }
            set
            {
                PlayerPrefs.SetString(ClientIdPlayerPrefsKey, value);
                clientId = value;
            }
        }

        [HideInInspector]
        public string BackendApiVersion
        {
            get
            {
                var apiVersion = PlayerPrefs.GetString(ApiVersionPlayerPrefsKey);
                if(string.IsNullOrEmpty(apiVersion))
                {
                    apiVersion = this.apiVersion;
                }
                return apiVersion;
            }
            set
            {
                PlayerPrefs.SetString(ApiVersionPlayerPrefsKey, value);
                apiVersion = value;
            }
        }

        //Debug
        [ToggleGroup("Debug")]
        public bool AllGamesActive;

        //Oculus Platform Tools
        [ToggleGroup("OculusPlatformTools")]
        public bool OculusPlatformTools;
        [ToggleGroup("OculusPlatformTools")]
        public string PlatformAppID;

        [Button(ButtonSizes.Medium)]
        public void ClearSdkKeys()
        {
            Branchio = false;
            OverwriteClientIdForDeeplink = false;
            BranchApiKey = string.Empty;
            BranchLink = string.Empty;

            Localytics = false;
            LocalyticsKeyIOS = string.Empty;
            LocalyticsKeyAndroid = string.Empty;
            LocalyticsServerId = string.Empty;

            Facebook = false;
            FacebookAppId = string.Empty;

            //Parse
            Parse = false;
            ParseServerPath = string.Empty;
            ParseAppId = string.Empty;
            ParseServerPathQA = string.Empty;
            ParseAppIdQA = string.Empty;

            Multiplayer = false;
            CustomizationEnabled = false;
        }

    }
}

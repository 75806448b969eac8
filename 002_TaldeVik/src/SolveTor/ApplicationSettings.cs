/*
 * Holds application settings as public fields for a serializer to fill: service keys, endpoint
 * URLs, flags, the initial main menu camera yaw and asset bundle metadata. UnityAsset pairs a
 * string key with AssetBundleMetadata, so the unityAssets list keeps keyed bundles next to the
 * unkeyed unity_assets array.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TaldeVik.Configuration;

namespace SolveTor {
    [Serializable]
    public class ApplicationSettings {
        /// <summary>
        /// Initialized to -1, the only field in ApplicationSettings with a non-default starting
        /// value.
        /// </summary>
        public int mainMenuPollInterval = -1;
        public AssetBundleMetadata[] unity_assets;
        public string pubnubSubscribeKey;
        public string pubnubPublishKey;
        public string customizationsURL;
        public bool singlePlayer;
        public string facebookAppId;
        public string facebookLoginURLTemplate;
        public string photonNetworkAppID;
        public string photonChatAppID;
        public string photonVoiceAppID;
        public string replays360URL;
        public string theaterURL;
        public string language_csv;
        public string interstitialURLTemplate;
        public float mainMenuCameraInitialYaw;
        public string mainMenuURL;
        public string tormetroGamesURL;
        public List<UnityAsset> unityAssets;
    }

    [Serializable]
    public class UnityAsset {
        public string key;
        public AssetBundleMetadata unityAsset;
    }
}

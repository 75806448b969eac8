/*
 * Describes one downloadable asset bundle and works out where to fetch it and the key it is stored
 * under. The nested File entries keep platform and quality as strings, and their Get methods parse
 * them into the nested enums. When parsing fails they log the error and fall back to a default.
 * The url property runs GetUrl once, walking asset_bundle.asset_bundle_files to pick a file, and
 * caches the result. key appends the bundle version to that url and caches it too, so asset_bundle
 * must be set before either is first read, and later changes to it are not reflected.
 */
using System;
using UnityEngine.Networking;
using UnityEngine;
using TaldeVik.Configuration;

namespace SolveTor
{
    [Serializable]
    public class AssetBundleMetadata
    {
        //metadata API fields
        public string name;
        public string type;
        public string sport;
        public bool isPersistent;

        //cached properties
        private string _url;
        /// <summary>
        /// Both caches stay null until url or key is first read, and nothing resets them
        /// afterwards.
        /// </summary>
        private string _key;

        //the backend inconsistently calls this object asset
        //or asset_bundle
        public AssetBundle asset_bundle;

        [Serializable]
        public class File
        {
            public string file;
            public string platform;
            public string quality;

            /// <summary>
            /// Enum.Parse is case-sensitive here, so "iPad" parses but "ipad", null or an unknown
            /// name throws, is logged and yields Android; GetUrl then treats that file as an
            /// Android file.
            /// </summary>
            public PlatformChoices GetPlatform()
            {
                try
                {
                    return (PlatformChoices)Enum.Parse(typeof(PlatformChoices), platform);
                }
                catch (Exception e)
                {
                    Debug.LogError(e.Message);
                    return PlatformChoices.Android;
                }


            }
            public void SetPlatform(PlatformChoices value)
            {
                // A value cast from an integer outside the enum, such as (PlatformChoices)99, is
                // ignored and platform keeps its old string.
                if (Enum.IsDefined(typeof(PlatformChoices), value))
                {
                    platform = value.ToString();
                }
            }

            /// <summary>
            /// Parses the same way as GetPlatform; a missing or unknown quality string is logged
            /// and reported as HD, which GetUrl accepts for Android.
            /// </summary>
            public QualityChoices GetQuality()
            {
                try
                {
                    return (QualityChoices)Enum.Parse(typeof(QualityChoices), quality);
                }
                catch (Exception e)
                {
                    Debug.LogError(e.Message);
                    return QualityChoices.HD;
                }

            }
            public void SetQuality(QualityChoices value)
            {
                if (Enum.IsDefined(typeof(QualityChoices), value))
                {
                    quality = value.ToString();
                }
            }

        }
        [Serializable]
        public class AssetBundle
        {
            public int version;
            public string type;
            public File[] asset_bundle_files;

            /// <summary>
            /// Parses type the same way; failures are logged and reported as venueAsset.
            /// </summary>
            public AssetType GetAssetType()
            {
                try
                {
                    return (AssetType)Enum.Parse(typeof(AssetType), type);
                }
                catch (Exception e)
                {
                    Debug.LogError(e.Message);
                    return AssetType.venueAsset;
                }
            }
            public void SetAssetType(AssetType value)
            {
                if (Enum.IsDefined(typeof(AssetType), value))
                {
                    type = value.ToString();
                }
            }
        }

        [Serializable]
        public enum AssetType
        {
            eventAsset,
            venueAsset,
            windowAsset,
            animationAsset,
            imagesAsset,
            soundsAsset,
            fixedAsset,
            furnitureAsset,
            customizationAsset,
            customAsset
        }
        [Serializable]
        public enum PlatformChoices
        {
            Android,
            iPhone,
            iPad,
            Standalone,
            iOS,
            Windows,
            OSX,
            WebGL
        }
        [Serializable]
        public enum QualityChoices
        {
            HD,
            LD
        }


        public AssetBundleMetadata()
        {
        }
        /// <summary>
        /// Wraps an existing bundle description; name, type and sport stay null.
        /// </summary>
        public AssetBundleMetadata(AssetBundle assetBundle)
        {
            asset_bundle = assetBundle;
        }

        public override string ToString()
        {
            // Reading url here runs GetUrl on the first call, so asset_bundle must already be set.
            return string.Format("[AssetBundleMetadata] name: {0}" +
                "\n type: {1}" +
                "\n sport: {2}" +
                "\n url: {3}",
                name, type, sport, url);
        }

        public string url
        {
            // The ?? caches whatever GetUrl returns; its result is never null, so GetUrl runs at
            // most once per instance unless it throws.
            get { return _url ?? (_url = GetUrl(this)); }
        }

        public string key
        {
            // Reading key also forces url to be computed, since GetKeyName builds on it.
            get { return _key ?? (_key = GetKeyName(this)); }
        }

        /// <summary>
        /// Only Android entries decide the result: each non-empty Android file whose quality is not
        /// LD overwrites the previous pick, so the last one wins. Example: files Android/HD "a",
        /// Android/LD "b", Android/HD "c" give "c". With no qualifying Android file, url is still
        /// string.Empty when the local-file step runs. A null asset_bundle or file array makes the
        /// foreach throw.
        /// </summary>
        private static string GetUrl(AssetBundleMetadata assetBundleMetadata)
        {
            var url = string.Empty;
            var ipadUri = string.Empty;
            var iPhoneUri = string.Empty;
            var androidUri = string.Empty;
            var webglUri = string.Empty;
            //get all the bundles
            foreach (var bundleFile in assetBundleMetadata.asset_bundle.asset_bundle_files)
            {
                // Entries with an empty or null file name are skipped before their platform or
                // quality is parsed.
                if (!string.IsNullOrEmpty(bundleFile.file))
                {
                    switch (bundleFile.GetPlatform())
                    {
                        case PlatformChoices.Android:
                            if (bundleFile.GetQuality() != QualityChoices.LD)
                            {
                                androidUri = bundleFile.file;
                            }
                            break;
                        case PlatformChoices.iPad:
                            ipadUri = bundleFile.file;
                            break;
                        case PlatformChoices.iPhone:
                            iPhoneUri = bundleFile.file;
                            break;
                        case PlatformChoices.Standalone:
                            // continue moves on to the next file, which here has the same effect
                            // break would have.
                            continue;
                        case PlatformChoices.WebGL:
                            webglUri = bundleFile.file;
                            break;
                    }
                }

            }

            //its possible to not have one of these
            if (string.IsNullOrEmpty(iPhoneUri))
            {
                iPhoneUri = ipadUri;
            }
            //its also allowed not to have this platform
            //and only an iphone or ipad version
            if (string.IsNullOrEmpty(ipadUri))
            {
                ipadUri = iPhoneUri;
            }

            url = androidUri;

            if (ConfigurationManager.BuildConfiguration.DataSourceMode == DataSourceMode.localFile)
            {
                url = "file://" + PathUtils.GetContentUriFromPath(url);
            }
            UrlValidator.ValidateUrlUseCdn(url);
            return url;
        }

        //if you just modified how the key name is generated, this will
        //destroy all the data on someone's phone as our key name will have updated
        //and so it won't be found within the DB
        private static string GetKeyName(AssetBundleMetadata assetBundleMetadata)
        {
            // Example: url "bundles/venue" and version 3 give the key "bundles/venue3".
            var version = assetBundleMetadata.asset_bundle.version;

            return assetBundleMetadata.url + version;
        }
    }
}

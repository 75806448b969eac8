/*
 * Loads the customization catalogue and its asset bundles, then publishes the catalogue. The
 * constructor waits for the first non-null application settings and downloads the catalogue JSON
 * from the URL they give. It sets Database only once every bundle listed in the catalogue has
 * reported back, so subscribers that skip null get a catalogue whose assets can already be looked
 * up. TryLoadAsset searches the collections filled during that load, and the random generators
 * wait until Database is set.
 */
using UnityEngine;
using UniRx;
using System;
using System.Collections.Generic;

namespace TaldeVik.Multiplayer.Customization
{
    public class CustomizationManager
    {
        public ReactiveProperty<CustomizationDatabase> Database;

        /// <summary>
        /// First() takes one settings value and ends that subscription, so later settings changes
        /// do not fetch the catalogue again. JsonUtility.FromJson builds the CustomizationDatabase
        /// from the response text.
        /// </summary>
        public CustomizationManager(ApplicationState applicationState)
        {
            Database = new ReactiveProperty<CustomizationDatabase>();

            applicationState.Settings
                .Where(settings => settings != null).First()
                .SelectMany(
                    (SolveTor.ApplicationSettings settings) => ObservableWWW
                            .Get(settings.customizationsURL)
                            .Select(JsonUtility.FromJson<CustomizationDatabase>)
                ).Subscribe(
                    (customizationDatabase) =>
                    {
                        LoadAssetBundles(customizationDatabase, () =>
                        {
                            this.Database.Value = customizationDatabase;
                        });
                    }
                );
        }

        Dictionary<string, CustomizationAssetCollection> assetCollections = new Dictionary<string, CustomizationAssetCollection>();

        /// <summary>
        /// Counts completions with a shared counter and runs the callback when it equals the number
        /// of collections. For example, with three collections the callback runs on the third
        /// count. With no collections the callback runs at once, because no completion would ever
        /// arrive. Both the asset callback and the last argument passed to DownloadAssetBundle call
        /// iterateBundleCount.
        /// </summary>
        void LoadAssetBundles(CustomizationDatabase database, Action callback)
        {
            int totalBundles = database.collectionsData.Count;
            if (totalBundles == 0) { callback(); return; }
            int bundlesLoaded = 0;
            Action iterateBundleCount = () =>
            {
                bundlesLoaded++;
                if (bundlesLoaded == totalBundles)
                {
                    callback();
                }
            };
            for (int i = database.collectionsData.Count - 1; i >= 0; i--)
            {
                CustomizationCollectionData collectionData = database.collectionsData[i];
                collectionData.assetBundle.isPersistent = true;
                AssetBundleManager.DownloadAssetBundle<CustomizationAssetCollection>(collectionData.assetBundle,
                    (AssetBundleRequest assetBundle) =>
                    {
                        // Each loaded collection is stored under its collection ID, which is the
                        // key TryLoadAsset searches by.
                        assetCollections.Add(collectionData.collectionID, assetBundle.asset as CustomizationAssetCollection);
                        iterateBundleCount();
                    },
                    collectionData.collectionAssetName,
                    iterateBundleCount);
            }
        }

        public const string MODEL_ATTRIBUTE_ID = "model";
        public const string HAT_ATTRIBUTE_ID = "hat";
        public const string LOGO_ATTRIBUTE_ID = "logo";

        /// <summary>
        /// Matches the collection, then the attribute, then the selection ID, and returns the first
        /// matching selection's asset. An ID with any empty part fails at once without logging. An
        /// unknown ID, or a match whose asset is null, is logged and returns false with outAsset
        /// null.
        /// </summary>
        public bool TryLoadAsset(LivatarCustomizationID customizationID, out UnityEngine.Object outAsset)
        {
            if (string.IsNullOrEmpty(customizationID.collectionID) || string.IsNullOrEmpty(customizationID.attributeID) || string.IsNullOrEmpty(customizationID.selectionID)) {
                outAsset = null;
                return false;
            }
            if (assetCollections.ContainsKey(customizationID.collectionID))
            {
                foreach (CustomizationAssetAttribute attribute in assetCollections[customizationID.collectionID].attributes) {
                    if (attribute.attributeID == customizationID.attributeID) {
                        foreach (CustomizationAsset selection in attribute.selections) {
                            if (selection.selectionID == customizationID.selectionID) {
                                outAsset = selection.asset;
                                if (outAsset == null) {
                                    Debug.LogError("Asset for id is null:\n" + customizationID);
                                    return false;
                                }
                                return true;
                            }
                        }
                    }
                }
            }

            Debug.LogError("Could not find asset from collection " + customizationID);
            outAsset = null;
            return false;
        }

        /// <summary>
        /// Emits one name once the catalogue is set, joining a random adjective and noun with a
        /// space. Integer Random.Range excludes its upper bound, so both indexes stay in range. If
        /// either word list is empty, the fixed fallback name is returned instead.
        /// </summary>
        public IObservable<string> GenerateRandomName()
        {
            return Database.Where(database => database != null).First().Select(delegate (CustomizationDatabase database) {
                RandomNameData nameData = database.randomNameData;
                if (nameData.possibleAdjectives.Length == 0 || nameData.possibleNouns.Length == 0) {
                    return "Default Duck";
                }
                else {
                    int adjIndex = UnityEngine.Random.Range(0, nameData.possibleAdjectives.Length);
                    int nounIndex = UnityEngine.Random.Range(0, nameData.possibleNouns.Length);
                    return nameData.possibleAdjectives[adjIndex] + " " + nameData.possibleNouns[nounIndex];
                }
            });
        }

        /// <summary>
        /// Waits for the first non-null catalogue, then hands each flag by name to the catalogue's
        /// own randomizer.
        /// </summary>
        public IObservable<LivatarCustomizationData> GenerateRandomLivatarCustomizationData(
            bool randomizeModel=true,
            bool randomizeHat=true,
            bool randomizeLogo=true,
            bool randomizeColor=true)
        {
            return Database.Where(database => database != null).First().Select(delegate (CustomizationDatabase database) {
                return database.GetRandomCustomizationData(
                    randomizeModel:randomizeModel,
                    randomizeHat:randomizeHat,
                    randomizeLogo:randomizeLogo,
                    randomizeColor:randomizeColor
                );
            });
        }

        Dictionary<LivatarCustomizationID, CustomizationSelectionData> cachedSelections = new Dictionary<LivatarCustomizationID, CustomizationSelectionData>();
    }
}

/*
 * Defines the serializable data behind avatar customization. The Unity-side asset collections map
 * attribute and selection ids to assets, and the database classes hold collections, colours and
 * name parts. CustomizationDatabase.GetRandomCustomizationData builds a random avatar from that
 * data, and each flag chooses whether that part is randomized.
 */
using System;
using System.Collections.Generic;
using SolveTor;
using SimpleJSON;
using UnityEngine;

namespace TaldeVik.Multiplayer.Customization
{
    [Serializable]
    public class CustomizationAssetAttribute
    {
        public string attributeID;
        public CustomizationAsset[] selections;
    }

    [Serializable]
    public class CustomizationAsset
    {
        public string selectionID;
        public UnityEngine.Object asset;
    }


    /// <summary>
    /// Asset that can be created from the editor's Create menu, grouping asset attributes under a
    /// collection id.
    /// </summary>
    [CreateAssetMenu]
    public class CustomizationAssetCollection : ScriptableObject
    {
        public string collectionID;
        public CustomizationAssetAttribute[] attributes;
    }
    
    #region Customization Database - c# data classes
    
    [Serializable]
    public class CustomizationDatabase
    {
        public List<CustomizationCollectionData> collectionsData;
        public RandomNameData randomNameData;

        public LivatarCustomizationData GetRandomCustomizationData(bool randomizeModel = true, bool randomizeHat = true, bool randomizeLogo = true, bool randomizeColor = true)
        {
            var livatarCustomizationData = new LivatarCustomizationData();

            if (randomizeColor)
            {
                // Colours are always picked from the first collection, so collectionsData must
                // have at least one entry with colours. Random.Range with ints excludes the upper
                // bound, so the index stays inside the array.
                var colors = collectionsData[0].colors;
                var randomColorIndex = UnityEngine.Random.Range(0, colors.Length);
                livatarCustomizationData.color = colors[randomColorIndex];
            }
            
            if (randomizeLogo)
            {
                // Logo, hat and model are chosen by their attribute ids from all collections. A
                // part whose flag is false keeps whatever a new LivatarCustomizationData holds.
                livatarCustomizationData.logo.Randomize(collectionsData, "logo");
            }

            if (randomizeHat)
            {
                livatarCustomizationData.hat.Randomize(collectionsData, "hat");
            }

            if (randomizeModel)
            {
                livatarCustomizationData.model.Randomize(collectionsData, "model");
            }

            return livatarCustomizationData;
        }
    }

    [Serializable]
    public class CustomizationCollectionData {
        public string collectionID;
        public string collectionAssetName;
        public AssetBundleMetadata assetBundle;
        public CustomizationAttribute[] attributes;
        public string[] colors;
    }

    [Serializable]
    public class CustomizationAttribute {
        public string attributeID;
        public CustomizationSelectionData[] selections;
    }

    [Serializable]
    public class CustomizationSelectionData {
        public string selectionID;
        public string displayName;
        public string thumbURL;
    }
    
    [Serializable]
    public class RandomNameData
    {
        public string[] possibleAdjectives;
        public string[] possibleNouns;
    }
    
    #endregion
}

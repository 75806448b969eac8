/*
 * Main menu response model: MainMenuResponse wraps MainMenuGames, whose elements are MainMenuGame
 * entries. Each entry exposes id as its elementID for the dynamic database dictionary and carries
 * card data and bundle descriptions.
 */
using System;

namespace SolveTor
{
    [Serializable]
    public class MainMenuResponse
    {
        public MainMenuGames mainMenuGames;
    }

    [Serializable]
    public class MainMenuGames
    {
        /// <summary>
        /// Compile-time version constant, while minVersion arrives with the data; nothing in this
        /// file compares the two.
        /// </summary>
        public const int CurrentVersion = 14;
        public MainMenuGame[] elements;
        public int minVersion;
    }

    [Serializable]
    public class MainMenuGame : DynamicDatabaseDictionaryElement
    {
        public string id;

        /// <summary>
        /// Reads and writes id directly, so setting elementID changes id.
        /// </summary>
        public override string elementID { get { return id; } set { id = value; } }

        [Serializable]
        public class Dictionary : DynamicDatabaseDictionary<MainMenuGame> { }
        public bool isLive;
        public bool isHero;
        public bool isActive;

        public string replaysURL;
        public string url;

        public string povsURL;

        public string sport;
        public bool requestAuth;
        public string imageURL;
        public bool useSchematics;
        public MainMenuGameCard mainMenuGameCard;
        public AssetBundleMetadata.AssetBundle[] asset_bundles;
    }
}

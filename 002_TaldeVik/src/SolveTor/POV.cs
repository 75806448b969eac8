/*
 * Point-of-view model: PovResponse wraps Povs, whose GamePOV entries each carry video sources,
 * pins toward other POVs and a screen description with mesh, shader and transform. Each entry also
 * holds suite metadata and bundle descriptions. VideoData defines equality by uri and live flag
 * and checks its format for HLS.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SolveTor
{
    [Serializable]
    public class PovResponse
    {
        public Povs povs;
    }

    [Serializable]
    public class Povs
    {
        public GamePOV[] elements;
    }

    [Serializable]
    public class GamePOV : DynamicDatabaseDictionaryElement
    {
        public string ID;

        /// <summary>
        /// Backed by ID, so setting elementID changes the POV's ID.
        /// </summary>
        public override string elementID { get { return ID; } set { ID = value; } }

        [Serializable]
        public class Dictionary : DynamicDatabaseDictionary<GamePOV> { }

        public string subscribeChannel;

        public VideoData[] videoDataList;

        public GamePOVPin[] pins;
        public GamePOVScreen screen;

        public string placeholderImageURL;

        public SuiteMetaData suiteInfo;

        public AssetBundleMetadata[] unity_assets;
        
        public bool isReplays;
    }

    [Serializable]
    public class SuiteMetaData
    {
        /// <summary>
        /// Each field defaults to "Empty" rather than null.
        /// </summary>
        public string suiteTypeID = "Empty";
        public string windowStyle = "Empty";
        public string windowType = "Empty";
    }

    [Serializable]
    public class GamePOVPin
    {
        /// <summary>
        /// The default for distance whenever nothing replaces the field initializer.
        /// </summary>
        public const int DefaultPinDistance = 100;
        
        public string targetPOVID;

        public JSONVector3 pipeTargetPosition;
        public JSONVector3 position;

        public int distance = DefaultPinDistance;

        public bool usePipes;

        public string iconURL;
        public string schematicURL;
    }

    [Serializable]
    public class GamePOVScreen
    {
        public enum MeshType
        {
            HemiSphere,
            Sphere,
            Flat,
            StereoSphere,
            LatLongSphere,
            // Reshaped like LatLongSphere: ScreenController and ScreenMorpher name these two.
            LatLongSphereInverted,
            TerminatorSphere
        }

        public enum ShaderType
        {
            Pano,
            Fisheye,
            FisheyeToEquiRect
        }

        public MeshType meshType;

        public ShaderType shaderType;
        public ScreenShaderParams shaderParams;

        public JSONVector3 position;
        public JSONVector3 rotation;
        public JSONVector3 scale;
    }

    [Serializable]
    public class ScreenShaderParams
    {
        public JSONVector4 pano;
        public float fovWidth, fovOffset;

        /// <summary>
        /// zoomUV starts at 1. The Range attributes only constrain Inspector sliders and do not
        /// clamp values assigned in code or deserialized.
        /// </summary>
        public float zoomUV = 1f;
        [Range(-1f, 1f)] public float barrelPower = 0.5f;
        [Range(0, 20f)] public float antiFisheyeMult = 10f;
    }

    [Serializable]
    public class TournamentTab
    {
        /// <summary>
        /// There is no setting of the game state, because we always have to ask the game state from game scheduler.
        /// </summary>
        public List<TournamentTabParams> TournamentTabs;
        
        public string imageURL;
    }

    [Serializable]
    public class TournamentTabParams
    {
        public string gameID;
        public gameState gameState;
    }
    
    [Serializable]
    public class VideoData
    {
        /// <summary>
        /// Known values for tokenType.
        /// </summary>
        public const string TokenType_Akamai = "akamai";
        public const string TokenType_ZENTATIA = "zentatia_epg";
        public const string TokenType_AuthN = "tormetro";

        public string id;
        public string uri;
        public string tokenType;

        public string format;
        public bool isLive;
        public int width, height;
        public int duration;

        /// <summary>
        /// Only uri and isLive count. Two entries with the same uri and live flag are equal even if
        /// id, format or size differ, so a HashSet or Dictionary keeps just one of them.
        /// </summary>
        public override bool Equals(object obj)
        {
            VideoData videoObj = obj as VideoData;
            if (videoObj == null)
                return false;

            return uri == videoObj.uri && isLive == videoObj.isLive;
        }

        public override int GetHashCode()
        {
            // Uses the same two fields as Equals, so equal objects get equal hashes; a null uri
            // contributes 0.
            return ((uri != null ? uri.GetHashCode() : 0) * 397) ^ isLive.GetHashCode();
        }

        public override string ToString()
        {
            return " | url : " + uri + " | isLive : " + isLive;
        }

        public bool IsHls()
        {
            // Case-insensitive, so "HLS" and "hls" both match; throws when format is null.
            return format.ToLower() == "hls";
        }
    }
}

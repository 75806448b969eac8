/*
 * Describes the mosaic layout that is read from JSON through Newtonsoft attributes. It lists the
 * video quads, each with the segments it draws and the audio tracks offered per client, plus the
 * video sources to open. MosaicPlaybackManager opens the first video source's URI, keeps only the
 * active quads and maps each segment onto a screen mesh.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

namespace TaldeVik.VideoMosaic
{
    public class MosaicMetaData
    {
        [JsonProperty("screenSetupId")]
        public string screenSetupId;

        [JsonProperty("subscribeChannel")]
        public string subscribeChannel;

        [JsonProperty("videoQuads")]
        public List<VideoQuad> videoQuads;

        [JsonProperty("videoDataList")]
        public List<SolveTor.VideoData> videoDataList;
    }

    public class VideoQuad
    {
        [JsonProperty("quad_id")]
        public int id;

        [JsonProperty("videoSegments")]
        public List<VideoSegment> videoSegments;

        [JsonProperty("audioTracks")]
        public List<AudioTrackInfo> audioTracks;

        [JsonProperty("isActive")]
        public bool isActive;
    }

    public class VideoSegment
    {
        /// <summary>
        /// Region of the video frame, in UV coordinates, that this segment shows.
        /// </summary>
        [JsonProperty("MainCoord")]
        public Rect mainCoords;

        /// <summary>
        /// Part of the target screen's mesh bounds that this segment covers; a unit rect (0,0,1,1)
        /// means the whole screen.
        /// </summary>
        [JsonProperty("SegmentCoord")]
        public Rect segmentCoords;

        /// <summary>
        /// Degrees, applied only in whole quarter turns.
        /// </summary>
        [JsonProperty("rotation")]
        public float rotation;

        public VideoSegment(Rect mC, Rect sC, float r)
        {
            mainCoords = mC;
            segmentCoords = sC;
            rotation = r;
        }
    }

    public class AudioTrackInfo
    {
        [JsonProperty("client")]
        public string clientId;

        [JsonProperty("language")]
        public string language;

        [JsonProperty("audioTrack")]
        public int audioTrack;
    }
}

/*
 * Data models for the highlight center's feeds: clips with their camera angles, categories, a
 * paginated page of clips, and the projection strings that choose a screen. Clip, Category and
 * Angle compare and hash by id alone. Two objects with the same id, or both with null ids, are
 * equal in sets and as dictionary keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaldeVik.Core;
using TaldeVik.Data;
using LorraRex;
using ModestTree;
using UnityEngine;

namespace TaldeVik.HighlightCenter
{
    /// <summary>
    /// String values matched against Angle.projection; SetScreenActive treats anything other than
    /// 360 and 180 as the flat screen.
    /// </summary>
    public class Projection
    {
        public const string ThreeSixty = "360";
        public const string OneEighty = "180";
        public const string Tv = "2D";
        public const string None = "None";
    }

    [Serializable]
    public class Clip
    {
        public string id;
        public string title;
        public List<string> categories;
        public List<TaldeVik.HighlightCenter.Angle> angles;
        /// <summary>
        /// Localized suffix added to each projection label when a clip has more than one angle; the
        /// field initializer sets it whenever a Clip is constructed.
        /// </summary>
        public string multiAngleText = LocManager.LocalizeString("MULTI_ANGLE_TXT");

        /// <summary>
        /// Returns the first angle, or null when the list is empty.
        /// </summary>
        public TaldeVik.HighlightCenter.Angle MainAngle => angles.FirstOrDefault();

        /// <summary>
        /// Joins the distinct projection labels with commas, and ToHashSet removes duplicates. Two
        /// angles, both 2D, give one "2D" label with the multi-angle suffix; a single 2D angle
        /// gives just "2D".
        /// </summary>
        public string GetProjectionString()
        {
            return string.Join(", ",
                angles.Select(angle =>
                    angle.projection + (angles.Count <= 1 ? string.Empty : multiAngleText))
                    .ToHashSet()
                    .ToArray());
        }

        public override bool Equals(object obj)
        {
            var clip = obj as Clip;
            if (clip == null)
            {
                return false;
            }

            return id == clip.id;
        }
        
        public override int GetHashCode()
        {
            return id != null ? id.GetHashCode() : 0;
        }
    }

    [Serializable]
    public class Category
    {
        public string id;
        public string url;
        public string name;

        public override bool Equals(object obj)
        {
            var category = obj as Category;
            if (category == null)
            {
                return false;
            }

            return id == category.id;
        }
        
        public override int GetHashCode()
        {
            return id != null ? id.GetHashCode() : 0;
        }
    }

    [Serializable]
    public class Angle
    {
        public string id;
        public string thumbnail_url;
        public string video_url;
        public string projection;
        public string camera_id;
        public string camera_name;
        public float camera_position_x;
        public float camera_position_y;

        public override bool Equals(object obj)
        {
            var angle = obj as Angle;
            if (angle == null)
            {
                return false;
            }

            return id == angle.id;
        }
        
        public override int GetHashCode()
        {
            return id != null ? id.GetHashCode() : 0;
        }
    }

    [Serializable]
    public class ClipsCenterData : IPaginatedData
    {
        public List<ImageAsset> image_assets;
        public List<Clip> results;
        public string next;

        /// <summary>
        /// Exposes next as the URL of the following page required by IPaginatedData.
        /// </summary>
        public string NextURL => next;
    }
}

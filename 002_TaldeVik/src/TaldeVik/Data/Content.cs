/*
 * Defines the serialisable content model read from JSON: a content item with its links, image and
 * text assets and keywords, plus the rel and keyword-type constants used to look these up.
 * Equality and hashing use id, state and date together. Most typed getters wrap GetKeywordOfType
 * and return the matching keyword's name, or null when it is absent, and some log a warning first.
 * ModelBuilder is assigned from outside so code holding a Content can build its game data.
 * GameWrapper parses a paged JSON response of contents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Data.Repositories;
using TaldeVik.Data.Repositories;
using TaldeVik.Security;
using SolveTor;
using Newtonsoft.Json;
using UnityEngine;
using Zenject;

namespace TaldeVik.Data
{
    [Serializable]
    public class UrlAsset
    {
        /// <summary>
        /// The relation name, compared against constants such as Content.GameUrl and
        /// Content.PovsUrl when a link is picked.
        /// </summary>
        public string rel;
        /// <summary>
        /// The target address; the builders read it through null-conditional access, so a missing
        /// link yields null.
        /// </summary>
        public string href;
    }

    [Serializable]
    public class ImageAsset
    {
        public string key;
        public string url;
    }

    [Serializable]
    public class TextAsset
    {
        public string key;
        public string text;
    }

    [Serializable]
    public class ContentState
    {
        public const string FilterQuery = "state";
        public const string OnDemand = "on-demand";
        public const string Live = "live";
        public const string OnDemandUpComing = "on-demand-upcoming";
        public const string Featured = "featured";
    }

    [Serializable]
    public class Content
    {
        /// <summary>
        /// These values are matched against UrlAsset.rel, and the model builders find their two
        /// links with GameUrl and PovsUrl.
        /// </summary>
        public const string ReplayUrl = "replay";
        public const string GameUrl = "game";
        public const string PovsUrl = "povs";
        public const string TitleA = "cdi-title-a";
        public const string TitleB = "cdi-title-b";
        public const string SubtitleA = "cdi-subtitle-a";
        public const string SubtitleB = "cdi-subtitle-b";
        public const string BackgroundImage4x3 = "cdi-background-image-4x3";
        public const string BackgroundImage16x9 = "cdi-background-image-16x9";
        public const string TournamentCenterClips = "tournament-center-clips";
        public const string HighlightsCenterClips = "highlights-center-clips";
        public const string TournamentCenterCategories = "tournament-center-categories";
        public const string HighlightsCenterCategories = "highlights-center-categories";
        public const string StatsVersion = "stats-version";
        public const string OlympicCategories = "olympic-competition";
        public const string navigationURL = "nav-url";
        public const string EsportsMatchDataURL = "EsportsMatchTab";
        public const string AnglesTabURL = "angles-tab";
        public const string DataRoomUrl = "data-room-url";

        /// <summary>
        /// The content id is the key used for game data, content videos, asset bundles and
        /// calibration groups, and it is one of the three fields compared by Equals.
        /// </summary>
        public string id;
        public string state;
        public string date;
        public bool requires_auth;
        /// <summary>
        /// The model builders call FirstOrDefault on this list without a null check, so it must be
        /// set before Build runs.
        /// </summary>
        public List<UrlAsset> urls;
        public List<ImageAsset> image_assets;
        public List<TextAsset> text_assets;
        /// <summary>
        /// This field may be null; the keyword lookups check for that and return false or null
        /// instead of throwing.
        /// </summary>
        public List<Keyword> keywords;

        /// <summary>
        /// This model builder to create game data.
        /// </summary>
        public IModelBuilder ModelBuilder { get; set; }
        
        /// <summary>
        /// StadiumGameModelBuilder fills this with one entry per point of view, and the initialiser
        /// keeps it non-null for instances built in code.
        /// </summary>
        public List<ContentVideo> ContentVideos = new List<ContentVideo>();

        private const string MATCHMAKING_ID_KEY = "matchmaking_id";

        /// <summary>
        /// These are keyword types: each getter below returns the name of the first keyword whose
        /// type equals one of these constants.
        /// </summary>
        public const string CONTENT_ID_KEY = "content_id";

        public const string CALLSIGN_ID_KEY = "callsign";

        public const string PROGRAM_ID_KEY = "program_id";

        private const string FOX_BROADCASTING_TEAM_ID = "fox_broadcasting_team_id";

        private const string FOX_TEAM_ENTITY = "fox_broadcasting_team_entity";

        private const string FOX_SPORT_ID = "fox_sport_id";

        private const string FOX_LEAGUE_ID = "fox_league_id";
        
        private const string EVENT_ID = "event_id";

        private const string PRIORITY_ID = "priority";

        private const string IS_LIVE = "is_live";

        private const string IS_REPLAY = "is_replay";

        private const string TEAM_URL = "fox_broadcasting_team_url";

        private const string DELAY_STATS_BY = "delay_stats_by";

        /// <summary>
        /// Extends equal to compare 2 instances of Content with same contents. If only id is mentioned as sameness then,
        /// different matches of a tournament will be considered same
        /// </summary>
        public override bool Equals(System.Object obj)
        {
            // The as cast yields null for null or for any object that is not a Content, so both
            // compare unequal.
            Content p = obj as Content;
            if (p == null)
            {
                return false;
            }

            // String == is ordinal and case-sensitive, and a null field only matches another null
            // field.
            if (p.state == this.state && p.date == this.date && p.id == this.id)
            {
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// If id, state and date are the same, will generate same hash code.
        /// </summary>
        public override int GetHashCode()
        {
            // Concatenation treats null as empty, and because Equals requires all three fields to
            // match, equal instances always produce equal hashes.
            return (id + state + date).GetHashCode();
        }

        /// <summary>
        /// Determines if the content has a Keyword entry of type "type"
        /// </summary>
        public bool HasKeyword(string type)
        {
            if (keywords == null)
                return false;
            // Any stops at the first keyword with the matching type, and an empty list gives
            // false.
            return keywords.Any(x => { return x.type == type; });
        }

        public Keyword GetKeywordOfType(string type)
        {
            if (keywords != null)
                return keywords.FirstOrDefault(k => { return k.type == type; });
            return null;
        }

        /// <summary>
        /// Returns the keyword's name, not its type, and logs a warning before returning null when
        /// no content_id keyword exists.
        /// </summary>
        public string GetContentID()
        {
            Keyword keyword = this.GetKeywordOfType(Content.CONTENT_ID_KEY);
            if (keyword != null)
            {
                return keyword.name;
            }

            Debug.LogWarning("Couldn't find content id");
            return null;
        }
        
        /// <summary>
        /// Unlike GetContentID, this returns null without logging when the keyword is missing.
        /// </summary>
        public string GetProgramId()
        {
            Keyword keyword = this.GetKeywordOfType(Content.PROGRAM_ID_KEY);
            if (keyword != null)
            {
                return keyword.name;
            }

            return null;
        }
        
        /// <summary>
        /// Logs a warning and returns null when no callsign keyword exists.
        /// </summary>
        public string GetCallsign()
        {
            Keyword keyword = this.GetKeywordOfType(Content.CALLSIGN_ID_KEY);
            if (keyword != null)
            {
                return keyword.name;
            }

            Debug.LogWarning("Couldn't find the video callsign");
            return null;
        }
        
        /// <summary>
        /// Returns null silently when the keyword is missing.
        /// </summary>
        public string GetEventId()
        {
            Keyword keyword = this.GetKeywordOfType(Content.EVENT_ID);
            if (keyword != null)
            {
                return keyword.name;
            }
            return null;
        }
        
        /// <summary>
        /// Returns null silently when the keyword is missing.
        /// </summary>
        public string GetFoxBroadcastingTeamId()
        {
            Keyword keyword = this.GetKeywordOfType(Content.FOX_BROADCASTING_TEAM_ID);
            if (keyword != null)
            {
                return keyword.name;
            }

            return null;
        }

        /// <summary>
        /// Logs a warning before returning null when the sport-id keyword is missing.
        /// </summary>
        public string GetFoxSportId()
        {
            Keyword keyword = this.GetKeywordOfType(Content.FOX_SPORT_ID);
            if (keyword != null)
            {
                return keyword.name;
            }

            Debug.LogWarning("Couldn't find the video fox_sport_id");
            return null;
        }

        /// <summary>
        /// Logs a warning before returning null when the league-id keyword is missing.
        /// </summary>
        public string GetFoxLeagueId()
        {
            Keyword keyword = this.GetKeywordOfType(Content.FOX_LEAGUE_ID);
            if (keyword != null)
            {
                return keyword.name;
            }

            Debug.LogWarning("Couldn't find the video fox_league_id");
            return null;
        }

        /// <summary>
        /// Logs a warning before returning null when the team-entity keyword is missing.
        /// </summary>
        public string GetFoxTeamEntity()
        {
            Keyword keyword = this.GetKeywordOfType(Content.FOX_TEAM_ENTITY);
            if (keyword != null)
            {
                return keyword.name;
            }

            Debug.LogWarning("Couldn't find the entity fox_broadcasting_team_entity");
            return null;
        }

        /// <summary>
        /// Logs a warning before returning null when the team-url keyword is missing.
        /// </summary>
        public string GetTeamUrl()
        {
            Keyword keyword = this.GetKeywordOfType(Content.TEAM_URL);
            if (keyword != null)
            {
                return keyword.name;
            }

            Debug.LogWarning("Couldn't find the entity fox_broadcasting_team_url");
            return null;
        }

        /// <summary>
        /// Parsing uses the invariant culture with thousands separators allowed, so "1,500.5" gives
        /// 1500.5 whatever the device locale.
        /// </summary>
        public float GetDelayStatsBy()
        {
            Keyword keyword = this.GetKeywordOfType(Content.DELAY_STATS_BY);
            float returnvalue = 0f;
            if (keyword != null)
            {
                // TryParse sets returnvalue to 0 when parsing fails, so unparsable text gives 0,
                // the same as a missing keyword but without the warning.
                float.TryParse(keyword.name, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out returnvalue);
                return returnvalue;
            }
            Debug.LogWarning("Couldn't find the entity delay_stats_by");
            return returnvalue;
        }
    }
    
    /// <summary>
    /// Deserialises a JSON page of contents into the count, next, previous and results fields it
    /// inherits from Page.
    /// </summary>
    public class GameWrapper : Page<Content>
    {
        public static GameWrapper FromJson(string json) => JsonConvert.DeserializeObject<GameWrapper>(json);
    }
}

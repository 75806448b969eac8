/*
 * Replay catalogue model: ReplayDatabase.FromJson deserializes the whole tree of categories,
 * videos, keywords and per-video POVs with Newtonsoft.Json. Most facts about a ReplayVideo live in
 * its keywords array as type/name pairs. The getters find one by type through GetKeywordOfType and
 * return its name, or log a warning and return null when it is missing. Equality of videos uses
 * id, name and iconURL only.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace SolveTor
{
    [Serializable]
    public class ReplayDatabase : Database
    {
        public override string databaseID { get { return "Replay"; } }

        /// <summary>
        /// Keyword type strings; KEYWORD_CONTENT_ID holds the same value as
        /// ReplayVideo.CONTENT_ID_KEY.
        /// </summary>
        public static string KEYWORD_CONTENT_ID = "content_id";
        public static string KEYWORD_CUSTOMIZATION_URL = "customization_url";
        public DateTime refreshHint;
        public ReplayCategoryElements replayCategories;

        public static ReplayDatabase FromJson(string json)
        {
            // Ignoring nulls leaves field initializers in place: "categoryName": null keeps
            // string.Empty and "duration": null keeps 0. Malformed JSON throws from
            // DeserializeObject.
            var settings = new JsonSerializerSettings {NullValueHandling = NullValueHandling.Ignore};
            
            return JsonConvert.DeserializeObject<ReplayDatabase>(json, settings);
        }
    }

    [Serializable]
    public class ReplayCategory : DynamicDatabaseElement
    {
        public string name;

        public ReplayVideo[] videos;

        public string subscribeChannel;
    }

    [Serializable]
    public class ReplayCategoryElements
    {
        public ReplayCategory[] elements;

        [JsonIgnore]
        public int Count { get { return elements.Length; } }
        public ReplayCategory this[int index] { get { return elements[index]; } }
        public System.Collections.Generic.IEnumerable<ReplayCategory> GetAllElements() { return elements; }
    }

    [Serializable]
    public class ReplayVideo
    {
        /// <summary>
        /// Keyword type strings the getters pass to GetKeywordOfType; only CONTENT_ID_KEY is
        /// public.
        /// </summary>
        private const string MATCHMAKING_ID_KEY = "matchmaking_id";
        public const string CONTENT_ID_KEY = "content_id";
        private const string CALLSIGN_ID_KEY = "callsign";
        private const string PROGRAM_ID_KEY = "program_id";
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
        public string id;
        public string name;
        public string iconURL;

        public Keyword[] keywords;

        public ReplayPOV[] povs;

        public string created_at;
        
        public string categoryName = string.Empty;

        public override bool Equals(object obj)
        {
            var video = obj as ReplayVideo;

            // keywords, povs and categoryName are ignored, so two videos with id "7", name "Final"
            // and the same icon are equal even with different keywords.
            return video != null && video.id == id &&
                   video.name == name && video.iconURL == iconURL;
        }

        public override int GetHashCode()
        {
            // unchecked lets the 17/31 combination wrap on overflow instead of throwing; null
            // fields add 0, and the fields match those Equals compares.
            unchecked
            {
                var hash = 17;
                hash = hash * 31 + (id != null ? id.GetHashCode() : 0);
                hash = hash * 31 + (name != null ? name.GetHashCode() : 0);
                hash = hash * 31 + (iconURL != null ? iconURL.GetHashCode() : 0);
                return hash;
            }
        }

        /// <summary>
        /// A null result comes with a warning that video playback may be affected.
        /// </summary>
        public string GetContentID()
        {
            var keyword = GetKeywordOfType(CONTENT_ID_KEY);
            if (keyword != null) return keyword.name;
            Debug.LogWarning("Couldn't find content id. Video playing might be affected");
            return null;
        }

        /// <summary>
        /// Unlike the string getters, this logs nothing: a missing keyword or a non-integer name
        /// such as "high" gives -1, while "5" gives 5.
        /// </summary>
        public int GetPriority()
        {
            var keyword = GetKeywordOfType(PRIORITY_ID);
            int priority;
            if (keyword != null && int.TryParse(keyword.name, out priority))
                return priority;
            return -1;
        }

        public string GetMatchMakingId()
        {
            var keyword = GetKeywordOfType(MATCHMAKING_ID_KEY);
            if (keyword != null) return keyword.name;
            Debug.LogWarning("Couldn't find matchmaking id. Room pairing might be affected");
            return null;
        }

        public string GetCallsign()
        {
            var keyword = GetKeywordOfType(CALLSIGN_ID_KEY);
            if (keyword != null) return keyword.name;
            Debug.LogWarning("Couldn't find the video callsign");
            return null;
        }

        public string GetProgramId()
        {
            var keyword = GetKeywordOfType(PROGRAM_ID_KEY);
            if (keyword != null) return keyword.name;
            Debug.LogWarning("Couldn't find the video program_id");
            return null;
        }

        public string GetEventId()
        {
            var keyword = GetKeywordOfType(EVENT_ID);
            if (keyword != null) return keyword.name;
            Debug.LogWarning("Couldn't find the video event_id");
            return null;
        }

        /// <summary>
        /// bool.TryParse accepts "true" or "False" in any case with surrounding spaces, but "1" or
        /// "yes" fail and give false. Only a missing keyword logs a warning.
        /// </summary>
        public bool IsReplay()
        {
            var keyword = GetKeywordOfType(IS_REPLAY);
            if (keyword != null)
            {
                bool isReplay;
                if (bool.TryParse(keyword.name, out isReplay)) return isReplay;
                else return false;
            }

            Debug.LogWarning("Couldn't find the is_replay keyword");
            return false;
        }

        /// <summary>
        /// Parses the same way as IsReplay.
        /// </summary>
        public bool IsLive()
        {
            var keyword = GetKeywordOfType(IS_LIVE);
            if (keyword != null)
            {
                bool isLive;
                if (bool.TryParse(keyword.name, out isLive)) return isLive;
                else return false;
            }

            Debug.LogWarning("Couldn't find the is_live keyword");
            return false;
        }

        public string GetFoxBroadcastingTeamId()
        {
            var keyword = GetKeywordOfType(FOX_BROADCASTING_TEAM_ID);
            if (keyword != null) return keyword.name;
            Debug.LogWarning("Couldn't find the video fox_broadcasting_team_id");
            return null;
        }

        public string GetFoxSportId()
        {
            var keyword = GetKeywordOfType(FOX_SPORT_ID);
            if (keyword != null) return keyword.name;
            Debug.LogWarning("Couldn't find the video fox_sport_id");
            return null;
        }

        public string GetFoxLeagueId()
        {
            var keyword = GetKeywordOfType(FOX_LEAGUE_ID);
            if (keyword != null) return keyword.name;
            Debug.LogWarning("Couldn't find the video fox_league_id");
            return null;
        }

        public string GetFoxTeamEntity()
        {
            var keyword = GetKeywordOfType(FOX_TEAM_ENTITY);
            if (keyword != null) return keyword.name;
            Debug.LogWarning("Couldn't find the entity fox_broadcasting_team_entity");
            return null;
        }

        /// <summary>
        /// Matches type exactly and case-sensitively; the first keyword wins when types repeat, and
        /// the result is null when none matches. A null keywords array makes FirstOrDefault throw
        /// ArgumentNullException.
        /// </summary>
        public Keyword GetKeywordOfType(string type)
        {
            return keywords.FirstOrDefault(k => k.type == type);
        }

        public override string ToString()
        {
            // base.ToString() is object's and gives the type name. The five keyword getters called
            // here each log a warning when their keyword is absent, so formatting one video can
            // emit up to five warnings.
            return string.Format("{0}\n " +
                                 "Name:{1}\n " +
                                 "ContentID:{2}\n " +
                                 "Callsign:{3}\n " +
                                 "MatchMaking:{4}\n " +
                                 "ID:{5} \n" +
                                 "TeamEntity:{6} \n" +
                                 "LeagueId:{7} "
                , base.ToString()
                , this.name, this.GetContentID(), this.GetCallsign(), this.GetMatchMakingId(), this.id, this.GetFoxTeamEntity(), this.GetFoxLeagueId());
        }
    }

    [Serializable]
    public class Keyword
    {
        /// <summary>
        /// type is what GetKeywordOfType matches against the key constants; name carries the value
        /// the getters return.
        /// </summary>
        public string type;
        public string name;
        public string iconURL;
    }

    [Serializable]
    public class ReplayPOV
    {
        public string id;
        public JSONVector3 pinPosition;

        public VideoData videoData;

        public string pinType;

        public string pinOrientation;
        public int duration = 0;

        //to differentiate from freegame videos we look at tokentype, which is nonnull only for actual gameplay videos
        public bool IsAuthRequired()
        {
            // Throws when videoData is null; an empty tokenType still counts as requiring auth.
            return videoData.tokenType != null;
        }
    }
}

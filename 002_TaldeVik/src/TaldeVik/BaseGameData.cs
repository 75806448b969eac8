using TaldeVik.Moments;
using TaldeVik;
using TaldeVik.Environment;
using SolveTor;

namespace TaldeVik
{
    /**
    * Data structure required to populate the environment game data. Some of these may be optional.
    * as the varied from standard games vs ncaa
    */
    [System.Serializable]
    public class BaseGameData
    {
        public string navigationMenuUrl;
        public string id;
        public string sport;
        public string statsUrl;
        public TableMenuParams tableMenuParams;
        public string shortName;
        public bool multiplayerEnabled;
        public MomentsSet[] moments_sets;
        public string mosaic_url;
        public bool isLive = false;
        public string name;
        public float statsRefreshRateSec = 5.0f;
        public GameTimeSpan[] timeSpans;
        public TournamentTab tournament;
        public string subscribeChannel;
        public int dvrSeconds;
    }
}

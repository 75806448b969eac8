using TaldeVik.Core;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Script for the football game Match Up: Team Stats tab.
/// </summary>

public class FootballMatchUpTab : TabBase {

    [System.Serializable]
    public class TeamDisplay {
        public URLImage emblemImage;

        public Text teamNameText;
        public Text teamSchoolText;
        public Text teamRankingText;

        public Text teamRecordText;
        public Text teamConferenceRankText;

        public Text teamHomeRecordText;
        public Text teamRoadRecordText;
        public Text teamConferenceRecordText;

        public Text teamAvgPtsScoredText;
        public Text teamAvgPtsAllowedText;
        public Text teamPassYardsText;
        public Text teamRushYardsText;
        public Text teamOppPassYardsText;
        public Text teamOppRushYardsText;
    }
    
    /// <summary>
    /// Subscription key for the game and teams data.
    /// </summary>
    private const string DATA_ADDRESSES = "game|teams";
    /// <summary>
    /// A rank equal to this value means the number is not available yet, and the rank is left out
    /// of the name.
    /// </summary>
    private const int NUMBER_ERROR_CODE = -9999; //Used when waiting to retrieve a number from the database

    [SerializeField] TeamDisplay homeTeamDisplay;
    [SerializeField] TeamDisplay awayTeamDisplay;

    string homeTeamNameDisplayTemplate;
    string awayTeamNameDisplayTemplate;

    /// <summary>
    /// Start is called before the first frame update.
    /// </summary>
    void Start() {
        // The inspector text is kept as a template with @rank and @school placeholders and is
        // filled on each data load.
        homeTeamNameDisplayTemplate = homeTeamDisplay.teamSchoolText.text;
        awayTeamNameDisplayTemplate = awayTeamDisplay.teamSchoolText.text;
        GameDataManager.instance.Subscribe(DATA_ADDRESSES, HandleDatabaseLoaded);
    }


    /// <summary>
    /// Runs when this is destroyed
    /// </summary>
    void OnDestroy() {
        GameDataManager.instance.Unsubscribe(DATA_ADDRESSES, HandleDatabaseLoaded);
    }

    /// <summary>
    /// Called when the database is initialized, sets up the team displays
    /// </summary>
    /// <param name="database">Football database with between game stats</param>
    void HandleDatabaseLoaded(SolveTor.Database database) {
        // The cast assumes the subscription only delivers football databases; any other type
        // throws.
        SolveTor.FootballGameDatabase footballDatabase = (SolveTor.FootballGameDatabase)database;
        string homeTeamID = footballDatabase.game.homeTeamID;
        string awayTeamID = footballDatabase.game.awayTeamID;

        // Both IDs must be keys in teams, and each team's conferenceID a key in conferences, or
        // the lookup throws.
        SolveTor.FootballTeamStats homeTeamStats = footballDatabase.game.teams[homeTeamID].teamStats;
        SolveTor.FootballTeamStats awayTeamStats = footballDatabase.game.teams[awayTeamID].teamStats;
        string homeTeamConferenceID = footballDatabase.game.teams[homeTeamID].conferenceID;
        string awayTeamConferenceID = footballDatabase.game.teams[awayTeamID].conferenceID;
        string homeTeamConferenceName = footballDatabase.game.conferences[homeTeamConferenceID].name;
        string awayTeamConferenceName = footballDatabase.game.conferences[awayTeamConferenceID].name;

        //Home team display
        homeTeamDisplay.emblemImage.SetImage(footballDatabase.game.teams[homeTeamID].emblemURL);

        //Check if ranking is valid, if it is not we want to remove some text from the name displayed.
        if (IsErrorNumber(footballDatabase.game.teams[homeTeamID].rank)) {
            // The template itself is changed, so once the rank is missing the "# " is gone for
            // later loads even if a rank arrives.
            homeTeamNameDisplayTemplate = homeTeamNameDisplayTemplate.Replace("# ", string.Empty);
            // With no rank, "@rank" and its following spaces become a single space, e.g. "# @rank
            // @school" ends up as " School".
            homeTeamDisplay.teamSchoolText.text = homeTeamNameDisplayTemplate.Replace("@rank   ", " ");
        } else { //Set rank in name displayed
            homeTeamDisplay.teamSchoolText.text = homeTeamNameDisplayTemplate.Replace("@rank", footballDatabase.game.teams[homeTeamID].rank.ToString());
        }

        //Finish define name and set texts
        homeTeamDisplay.teamSchoolText.text = homeTeamDisplay.teamSchoolText.text.Replace("@school", footballDatabase.game.teams[homeTeamID].schoolName);
        homeTeamDisplay.teamNameText.text = footballDatabase.game.teams[homeTeamID].teamName;
        homeTeamDisplay.teamConferenceRankText.text = AddOrdinal(footballDatabase.game.teams[homeTeamID].conferenceRank) + " in " + homeTeamConferenceName;
        homeTeamDisplay.teamRecordText.text = homeTeamStats.seasonWins + "-" + homeTeamStats.seasonLosses;
        homeTeamDisplay.teamHomeRecordText.text = homeTeamStats.homeWins + "-" + homeTeamStats.homeLosses;
        homeTeamDisplay.teamRoadRecordText.text = homeTeamStats.roadWins + "-" + homeTeamStats.roadLosses;
        homeTeamDisplay.teamConferenceRecordText.text = homeTeamStats.conferenceWins + "-" + homeTeamStats.conferenceLosses;
        // "0.#" shows at most one decimal and drops a trailing zero, e.g. 24.0 shows as "24" and
        // 24.35 as "24.4".
        homeTeamDisplay.teamAvgPtsScoredText.text = homeTeamStats.averagePointsScored.ToString("0.#");
        homeTeamDisplay.teamAvgPtsAllowedText.text = homeTeamStats.averagePointsAllowed.ToString("0.#");
        homeTeamDisplay.teamPassYardsText.text = homeTeamStats.passYards.ToString("0.#");
        homeTeamDisplay.teamRushYardsText.text = homeTeamStats.rushYards.ToString("0.#");
        homeTeamDisplay.teamOppPassYardsText.text = homeTeamStats.opponentPassYards.ToString("0.#"); ;
        homeTeamDisplay.teamOppRushYardsText.text = homeTeamStats.opponentRushYards.ToString("0.#");

        //Away team display
        awayTeamDisplay.emblemImage.SetImage(footballDatabase.game.teams[awayTeamID].emblemURL);

        //Check if ranking is valid, if it is not we want to remove some text from the name displayed.
        if (IsErrorNumber(footballDatabase.game.teams[awayTeamID].rank)) {
            awayTeamNameDisplayTemplate = awayTeamNameDisplayTemplate.Replace("# ", string.Empty);
            awayTeamDisplay.teamSchoolText.text = awayTeamNameDisplayTemplate.Replace("@rank   ", " ");
        } else { //Set rank in name displayed
            awayTeamDisplay.teamSchoolText.text = awayTeamNameDisplayTemplate.Replace("@rank", footballDatabase.game.teams[awayTeamID].rank.ToString());
        }

        //Finish define name and set texts
        awayTeamDisplay.teamSchoolText.text = awayTeamDisplay.teamSchoolText.text.Replace("@school", footballDatabase.game.teams[awayTeamID].schoolName);
        awayTeamDisplay.teamNameText.text = footballDatabase.game.teams[awayTeamID].teamName;

        awayTeamDisplay.teamConferenceRankText.text = AddOrdinal(footballDatabase.game.teams[awayTeamID].conferenceRank) + " in " + awayTeamConferenceName;
        awayTeamDisplay.teamRecordText.text = awayTeamStats.seasonWins + "-" + awayTeamStats.seasonLosses;
        awayTeamDisplay.teamHomeRecordText.text = awayTeamStats.homeWins + "-" + awayTeamStats.homeLosses;
        awayTeamDisplay.teamRoadRecordText.text = awayTeamStats.roadWins + "-" + awayTeamStats.roadLosses;
        awayTeamDisplay.teamConferenceRecordText.text = awayTeamStats.conferenceWins + "-" + awayTeamStats.conferenceLosses;
        awayTeamDisplay.teamAvgPtsScoredText.text = awayTeamStats.averagePointsScored.ToString("0.#");
        awayTeamDisplay.teamAvgPtsAllowedText.text = awayTeamStats.averagePointsAllowed.ToString("0.#");
        awayTeamDisplay.teamPassYardsText.text = awayTeamStats.passYards.ToString("0.#");
        awayTeamDisplay.teamRushYardsText.text = awayTeamStats.rushYards.ToString("0.#");
        awayTeamDisplay.teamOppPassYardsText.text = awayTeamStats.opponentPassYards.ToString("0.#");
        awayTeamDisplay.teamOppRushYardsText.text = awayTeamStats.opponentRushYards.ToString("0.#");
    }

    /// <summary>
    /// Check if given number is an error return from server waiting.
    /// </summary>
    /// <param name="number">Number retrieved from the database (update)</param>
    bool IsErrorNumber(int number) {
        if (number == NUMBER_ERROR_CODE) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Add the apropriate ordinal to a non-negative integer referrencing this: https://stackoverflow.com/questions/20156/is-there-an-easy-way-to-create-ordinals-in-c
    /// </summary>
    /// <param name="num">Number to be given an ordinal</param>
    /// <returns>Number with the correct ordinal attached to it</returns>
    string AddOrdinal(int num) {
        // Zero and negative numbers come back without a suffix.
        if (num <= 0) return num.ToString();

        string numString = num.ToString();
        // 11, 12 and 13 take "th" despite their last digit, including 111 to 113; e.g. 112 gives
        // "112th", 122 gives "122nd".
        switch (num % 100) {
            case 11:
            case 12:
            case 13:
                numString = num + "th";
                break;
            default:
                switch (num % 10) {
                    case 1:
                        numString = num + "st";
                        break;
                    case 2:
                        numString = num + "nd";
                        break;
                    case 3:
                        numString = num + "rd";
                        break;
                    default:
                        numString = num + "th";
                        break;
                }
                break;
        }
        return numString;
    }
}

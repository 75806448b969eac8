/*
 * Fills a match info tab from loaded game data and keeps the home and away score labels current
 * from the live score stream. Start subscribes both handlers and OnDestroy removes them using the
 * same addresses. The loaded-data handler picks the concrete database type from the sport string,
 * then writes team emblems, description images and name labels.
 */
using TaldeVik.Core;
using SolveTor;
using UnityEngine;
using UnityEngine.UI;

public class InfoTab : TabBase
{
    [System.Serializable]
    public class TeamDisplay
    {
        public URLImage upImage;
        public URLImage downImage;
        public URLImage selectedImage;
    }

    private const string SCORE_ADDRESS = "goal";
    /// <summary>
    /// A single string holding four comma-separated game paths, passed unchanged as one address to
    /// both Subscribe and Unsubscribe.
    /// </summary>
    private const string DATA_ADDRESSES = "game|leagueName,game|venueName,game|refereeName,game|teams";

    [SerializeField]
    private InfoTab.TeamDisplay team1Display;

    [SerializeField]
    private InfoTab.TeamDisplay team2Display;

    [SerializeField]
    private Text leagueNameText;

    [SerializeField]
    private Text venueNameText;

    [SerializeField]
    private Text homeTeamNameText;

    [SerializeField]
    private Text refereeNameText;

    [SerializeField]
    private Text homeScore;

    [SerializeField]
    private Text awayScore;

    [SerializeField]
    private Text homeTimeouts;

    [SerializeField]
    private Text awayTimeouts;

    [SerializeField]
    private Text homeFouls;

    [SerializeField]
    private Text awayFouls;

    private void Start()
    {
        GameDataManager.instance.SubscribeLive(SCORE_ADDRESS, UpdateLiveScore);
        GameDataManager.instance.Subscribe(DATA_ADDRESSES, HandleDatabaseLoaded);
    }

    private void OnDestroy()
    {
        GameDataManager.instance.UnsubscribeLive(SCORE_ADDRESS, UpdateLiveScore);
        GameDataManager.instance.Unsubscribe(DATA_ADDRESSES, HandleDatabaseLoaded);
    }

    private void HandleDatabaseLoaded(Database database)
    {
        string sport = ((GameDatabase) database).baseGameData.sport;

        // These defaults stay null or empty unless sport is "soccer" or "basketball". Both
        // branches read the same fields and look up the teams by the home and away team IDs.
        SoccerTeam homeTeam = null;
        SoccerTeam awayTeam = null;
        string leagueName = string.Empty;
        string venueName = string.Empty;
        string refereeName = string.Empty;

        // The string comparison is exact, so a difference in case falls through both branches.
        if (sport == "soccer")
        {
            SoccerGameDatabase soccerDatabase = (SoccerGameDatabase) database;
            homeTeam = soccerDatabase.game.teams[soccerDatabase.game.homeTeamID];
            awayTeam = soccerDatabase.game.teams[soccerDatabase.game.awayTeamID];

            leagueName = soccerDatabase.game.leagueName;
            venueName = soccerDatabase.game.venueName;
            refereeName = soccerDatabase.game.refereeName;
        }
        else if (sport == "basketball")
        {
            BasketballGameDatabase basketballDatabase = (BasketballGameDatabase) database;
            homeTeam = basketballDatabase.game.teams[basketballDatabase.game.homeTeamID];
            awayTeam = basketballDatabase.game.teams[basketballDatabase.game.awayTeamID];

            leagueName = basketballDatabase.game.leagueName;
            venueName = basketballDatabase.game.venueName;
            refereeName = basketballDatabase.game.refereeName;
        }

        // The up and down images both use the emblem URL, and the selected image uses the
        // description URL. These image holders are used without null checks, while each optional
        // text label is checked first.
        team1Display.upImage.SetImage(homeTeam.emblemURL);
        team1Display.downImage.SetImage(homeTeam.emblemURL);
        team1Display.selectedImage.SetImage(homeTeam.descriptionURL);
        if (homeTeamNameText != null)
        {
            homeTeamNameText.text = homeTeam.name;
        }

        team2Display.upImage.SetImage(awayTeam.emblemURL);
        team2Display.downImage.SetImage(awayTeam.emblemURL);
        team2Display.selectedImage.SetImage(awayTeam.descriptionURL);

        if (leagueNameText != null)
        {
            leagueNameText.text = leagueName;
        }

        if (venueNameText != null)
        {
            venueNameText.text = venueName;
        }

        if (refereeNameText != null)
        {
            refereeNameText.text = refereeName;
        }
    }

    /// <summary>
    /// Writes the home and away scores from the live database on each update, and skips any score
    /// label left unassigned in the inspector.
    /// </summary>
    private void UpdateLiveScore(GameLiveDatabase gameLiveDatabase)
    {
        if (homeScore != null)
        {
            homeScore.text = gameLiveDatabase.score.home.ToString();
        }

        if (awayScore != null)
        {
            awayScore.text = gameLiveDatabase.score.away.ToString();
        }
    }
}

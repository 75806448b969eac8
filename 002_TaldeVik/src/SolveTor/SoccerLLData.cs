/*
 * Serializable data for a soccer game: SoccerGameData extends BaseGameData with league, venue,
 * referee and team IDs plus a Teams collection. Each SoccerTeam carries its players tab, league
 * standing and image URLs, can be found through the Teams indexer by team ID, and exposes teamID
 * as elementID for a dynamic database dictionary.
 */
using System;

using TaldeVik;

namespace SolveTor {
  [Serializable]
  public class SoccerGameData : BaseGameData {
    public string leagueName;

    public string venueName;

    public string refereeName;

    public string homeTeamID;

    public string awayTeamID;

    public string audiPlayerIndexURL;

    public Teams teams;
  }

  [Serializable]
  public class Teams {
    public SoccerTeam[] elements;

    /// <summary>
    /// Linear search returning the first team whose teamID equals the argument, or null when none
    /// matches; over teams "A" and "B", this["B"] returns the second. A null elements array makes
    /// Array.Find throw ArgumentNullException.
    /// </summary>
    public SoccerTeam this[string teamID] { get { return Array.Find(elements, team => team.teamID == teamID); } }
  }

  [Serializable]
  public class SoccerTeam : DynamicDatabaseDictionaryElement {
    public string teamID;

    /// <summary>
    /// Reading or writing elementID goes straight to teamID, so the dictionary key and the
    /// serialized teamID are always the same value.
    /// </summary>
    public override string elementID { get { return teamID; } set { teamID = value; } }

    [Serializable]
    public class Dictionary : DynamicDatabaseDictionary<SoccerTeam> { }

    public string name;

    public string abbreviation;

    public PlayersTabData playersTabData;

    public LeagueStanding leagueStandings;

    public string emblemURL;

    public string statsTabEmblemURL;

    public string descriptionURL;

    public string positionsURL;
  }

  [Serializable]
  public class PlayersTabData {
    public string teamLogoURL;

    public string playersListDataURL;

    public string highlighterImageURL;

    public string backgroundURL;

    /// <summary>
    /// Marked Obsolete, so any code using it gets a compiler warning.
    /// </summary>
    [Obsolete]
    public string[] playerCardURLs;

    public Players playerData;
  }

  [Serializable]
  public class Players {
    public SoccerPlayer[] elements;
  }

  [Serializable]
  public class SoccerPlayer {
    public string id;

    public string displayNameShort;

    public string displayNameLong;

    public string position;

    public string positionAbbr;

    public string number;

    public string age;

    public string weight;

    public string height;

    public string nationality;

    public string photoURL;
  }

  [Serializable]
  public class LeagueStanding {
    /// <summary>
    /// Each outcome is one enum value, declared as Win, Loss, Draw with underlying values 0, 1 and
    /// 2.
    /// </summary>
    public GameOutcomes[] outcomes;

    public enum GameOutcomes {
      Win,
      Loss,
      Draw
    };
  }
}

/*
 * Serializable data for a tennis match: TennisGameData extends BaseGameData with tournament,
 * round, venue and referee details, the two player IDs, TennisPlayer records holding image URLs,
 * and URLs for the players tab.
 */
using System;

using TaldeVik;

namespace SolveTor {
  [Serializable]
  public class TennisGameData : BaseGameData {
    public string tournamentUrl;
    
    public string leagueName;

    public string roundName;

    public string venueName;

    public string refereeName;

    /// <summary>
    /// Plain strings; nothing here resolves them against players, so callers match them to
    /// TennisPlayer.playerID.
    /// </summary>
    public string player1ID;

    public string player2ID;

    public TennisPlayer[] players;

    public TennisPlayersTabData playersTabData;
  }

  [Serializable]
  public class TennisPlayer {
    public string playerID;

    public string name;

    public string profilePhotoURL;

    public string playerStatImageURL;

    public string flagImageURL;
  }

  [Serializable]
  public class TennisPlayersTabData {
    public string playersListDataURL;

    public string selectedRowURL;

    public string[] playerCardURLs;
  }
}

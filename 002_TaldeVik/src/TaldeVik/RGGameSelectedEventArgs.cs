/*
 * Event data carrying the live-stats and matchup URLs of a selected game, set once by the
 * constructor.
 */
using System;

namespace TaldeVik {
  public class RGGameSelectedEventArgs : EventArgs {
    public string liveStatsURL;
    public string matchupURL;

    public RGGameSelectedEventArgs(string newStatsURL, string newMatchupURL) {
      liveStatsURL = newStatsURL;
      matchupURL = newMatchupURL;
    }
  }
}

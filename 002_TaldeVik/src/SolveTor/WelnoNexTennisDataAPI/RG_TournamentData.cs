/*
 * Serializable tournament record with a name, URL and list of draws, each draw again only a name
 * and URL.
 */
using UnityEngine;

namespace SolveTor.WelnoNexTennisDataAPI {
  [System.Serializable]
  public class RGTournamentData {
    public string name;
    public string url;
    public RGTournamentDrawData[] draws;
  }

  [System.Serializable]
  public class RGTournamentDrawData {
    public string name;
    public string url;
  }
}

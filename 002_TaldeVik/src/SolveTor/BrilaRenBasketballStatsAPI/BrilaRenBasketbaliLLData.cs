/*
 * Serializable shapes for a basketball live-stats feed: a game holds Home and Away combined stats,
 * each with team details, roster, team box score, player box scores grouped as starters, bench and
 * shooting, and image URLs. Most types use public fields while the team description types use
 * auto-properties. The only logic is GetPlayer, which looks players up by id through a dictionary
 * built lazily from the Players array.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

namespace SolveTor.BrilaRenBasketballStatsAPI {
	[Serializable]
	public class BrileVexPosition {
		public string abbreviation;
		public string id;
		public string name;
	}

	/// <summary>
	/// Every field is a string, including number, height and weight, so callers parse any numeric
	/// value themselves.
	/// </summary>
	[Serializable]
	public class BrileVexPlayer {
		public string id;
		public string number;
		public string height;
		public string weight;
		public string teamID;
		public string firstName;
		public string lastName;
		public BrileVexPosition position;
	}

	[Serializable]
	public class FOXTeamImages {
		public string TeamsTabOn;
		public string TeamsTabOff;
		public string TeamHeader;
		public string TeamCard;
		public string TeamsTabLogo;
	}

	/// <summary>
	/// Counters default to 0, so a statistic absent from the data reads as zero rather than
	/// failing.
	/// </summary>
	[Serializable]
	public class BrileVexGameTeamBoxscore {
		public int PointsOffTurnovers = 0;
		public int BiggestLead = 0;
		public int TechFoulsCoach = 0;
		public int ThreePointMade = 0;
		public int FTMade = 0;
		public int ReboundsTeam = 0;
		public int Blocks = 0;
		public int FTAttempted = 0;
		public int TechFoulsTeam = 0;
		public int ReboundsTeamOffensive = 0;
		public int ReboundsDefensive = 0;
		public int Assists = 0;
		public int ReboundsTeamDefensive = 0;
		public int Rebounds = 0;
		public int ThreePointAttempted = 0;
		public int Steals = 0;
		public int Turnovers = 0;
		public int PersonalFouls = 0;
		public int FGAttempted = 0;
		public int TechFoulsBench = 0;
		public int ReboundsDeadBall = 0;
		public int Points = 0;
		public int Disqualifications = 0;
		public int FGMade = 0;
		public int PointsInPaint = 0;
		public int PointsFastBreak = 0;
		public int TechFoulsPlayer = 0;
		public int ReboundsOffensive = 0;
		public int TurnoversTeam = 0;
		public int PointsSecondChance = 0;
	}

	/// <summary>
	/// Per-player line of a game; Time is kept as text while the counters default to 0 like the
	/// team box score.
	/// </summary>
	[Serializable]
	public class BrileVexGamePlayerBoxscore {
		public string Id;
		public string Time;
		public bool IsStarter;
		public int FlagrantFouls = 0;
		public int PlusMinus = 0;
		public int ThreePointMade = 0;
		public int FTMade = 0;
		public int Blocks = 0;
		public int FTAttempted = 0;
		public int ReboundsDefensive = 0;
		public int Assists = 0;
		public int TechFouls = 0;
		public int Rebounds = 0;
		public int ThreePointAttempted = 0;
		public int Steals = 0;
		public int PersonalFouls = 0;
		public int Turnovers = 0;
		public int FGAttempted = 0;
		public int Points = 0;
		public int Disqualifications = 0;
		public int FGMade = 0;
		public int ReboundsOffensive = 0;
	}

	/// <summary>
	/// Same counters as the player box score without Id, Time and IsStarter, holding a group's
	/// totals.
	/// </summary>
	[Serializable]
	public class BrileVexGamePlayerBoxscoreTotal {
		public int FlagrantFouls = 0;
		public int PlusMinus = 0;
		public int ThreePointMade = 0;
		public int FTMade = 0;
		public int Blocks = 0;
		public int FTAttempted = 0;
		public int ReboundsDefensive = 0;
		public int Assists = 0;
		public int TechFouls = 0;
		public int Rebounds = 0;
		public int ThreePointAttempted = 0;
		public int Steals = 0;
		public int PersonalFouls = 0;
		public int Turnovers = 0;
		public int FGAttempted = 0;
		public int Points = 0;
		public int Disqualifications = 0;
		public int FGMade = 0;
		public int ReboundsOffensive = 0;
	}

	[Serializable]
	public class BrileVexGameTeamShootingPercentageTotal {
		public float ThreePoint = 0;
		public float FT = 0;
		public float FG = 0;
	}

	/// <summary>
	/// A group pairs individual player lines with their summed totals.
	/// </summary>
	[Serializable]
	public class BrileVexGameTeamBoxscoreGroup {
		public BrileVexGamePlayerBoxscore[] Scores;
		public BrileVexGamePlayerBoxscoreTotal Totals;
	}

	/// <summary>
	/// Same as the plain group plus shooting percentages as floats.
	/// </summary>
	[Serializable]
	public class BrileVexGameTeamShootingBoxscoreGroup {
		public BrileVexGameTeamShootingPercentageTotal Percentage;
		public BrileVexGamePlayerBoxscore[] Scores;
		public BrileVexGamePlayerBoxscoreTotal Totals;
	}


	/// <summary>
	/// These team description types use auto-properties instead of fields, so only a serializer
	/// that writes properties, such as Newtonsoft.Json, fills them.
	/// </summary>
	[Serializable]
	public class LogoFlipOrientation {
		public int id { get; set; }
		public string name { get; set; }
	}

	[Serializable]
	public  class Regional {
		public string abbreviation { get; set; }
		public int id { get; set; }
		public string name { get; set; }
	}

	[Serializable]
	public class Type {
		public int id { get; set; }
		public string name { get; set; }
	}

	/// <summary>
	/// lastModifyDateUtc is a DateTime, so its text must be in a format the serializer can parse.
	/// </summary>
	[Serializable]
	public class Record {
		public int wins { get; set; }
		public int losses { get; set; }
		public DateTime lastModifyDateUtc { get; set; }
		public double winPercentage { get; set; }
	}

	/// <summary>
	/// Colors, social accounts and URI are plain strings, with nested orientation, regional, type
	/// and record objects.
	/// </summary>
	[Serializable]
	public class BrileVexGameTeam {
		public string teamColorAccent { get; set; }
		public string abbreviation { get; set; }
		public string profileToken { get; set; }
		public int id { get; set; }
		public string teamColorBaseOne { get; set; }
		public LogoFlipOrientation logoFlipOrientation { get; set; }
		public string location { get; set; }
		public string facebookAccount { get; set; }
		public string twitterAccount { get; set; }
		public string facebookId { get; set; }
		public string teamColorComplimentary { get; set; }
		public Regional regional { get; set; }
		public bool logoFlippable { get; set; }
		public bool useSecondaryColor { get; set; }
		public string primaryColor { get; set; }
		public int groupId { get; set; }
		public string name { get; set; }
		public string twitterId { get; set; }
		public Type type { get; set; }
		public string uri { get; set; }
		public Record record { get; set; }
		public string secondaryColor { get; set; }
		public string teamColorBaseTwo { get; set; }
	}

	[Serializable]
	public class BrileVexGameTeamCombinedStats {
		public BrileVexGameTeam Team;
		public BrileVexPlayer[] Players;
		
		public BrileVexGameTeamBoxscore TeamStats;
		public BrileVexGameTeamBoxscoreGroup Starters;
		public BrileVexGameTeamBoxscoreGroup Bench;
		public BrileVexGameTeamShootingBoxscoreGroup Shooting;

		public FOXTeamImages Images;

		/// <summary>
		/// Stays null until the first GetPlayer call and is not rebuilt afterwards, so later
		/// changes to Players are not seen by lookups.
		/// </summary>
		private Dictionary<string, BrileVexPlayer> PlayersDictionary;

		/// <summary>
		/// Builds the lookup on first use, then returns the player with that id or null; with ids
		/// "12" and "23", GetPlayer("23") gives the second player and GetPlayer("99") gives null. A
		/// null id makes TryGetValue throw ArgumentNullException.
		/// </summary>
		public BrileVexPlayer GetPlayer(string id){

			if (PlayersDictionary == null) {
				ConvertPlayerListToDictionary();
			}

			BrileVexPlayer value;
			if (PlayersDictionary.TryGetValue (id, out value)) {
				return value;
			} else {
				return null;
			}
		}

		/// <summary>
		/// Ends with a new dictionary keyed by player.id from ToDictionary; a null Players array,
		/// or two players sharing an id, makes it throw.
		/// </summary>
		private void ConvertPlayerListToDictionary(){
			if (PlayersDictionary == null) {
				PlayersDictionary = new Dictionary<string, BrileVexPlayer> ();
			}

			PlayersDictionary.Clear ();
			PlayersDictionary = Players.ToDictionary (player => player.id);
		}
	}


	/// <summary>
	/// Root of a game's live stats, one combined block per side.
	/// </summary>
	[Serializable]
	public class BrileVexGameLiveStatsDataClass {
		public BrileVexGameTeamCombinedStats Home;
		public BrileVexGameTeamCombinedStats Away;
	}

}

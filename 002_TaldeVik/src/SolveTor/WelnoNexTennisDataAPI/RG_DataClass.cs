/*
 * Serializable shapes for tennis player, draw, match and score data: a draw holds rounds, each
 * round holds matches, and a match links teams, per-team set scores and a winner id.
 */
using System;
using TaldeVik;

namespace SolveTor.WelnoNexTennisDataAPI {
	[Serializable]
	public class RGPlayerDataClass {
		public string first_name;
		public string last_name;
		public string birthdate;
		public string handedness;
		public float height;
		public float weight;
		public string photo;
		public string flag_url;
	}

	[Serializable]
	public class RGDrawDataClass {
		public string slug;
		public string name;
		public int round_count;
		public RGDrawRoundDataClass[] rounds;
	}

	[Serializable]
	public class RGDrawRoundDataClass {
		public int number;
		public RGDrawMatchDataClass[] matches;
	}

	[Serializable]
	public class RGDrawMatchDataClass {
		public string url;
		public RGTeamDataClass[] teams;
		/// <summary>
		/// Starts at RGGlobalConst.NOT_EXIST, so a match whose data sets no winner keeps that
		/// marker instead of 0.
		/// </summary>
		public int winner_id = RGGlobalConst.NOT_EXIST;
		public RGTeamScoreDataClass[] scores;
	}

	[Serializable]
	public class RGTeamScoreDataClass {
		public string team_id;

		/// <summary>
		/// Games and tiebreaks for up to five sets are strings, one field per set.
		/// </summary>
		public string games_set1;
		public string games_set2;
		public string games_set3;
		public string games_set4;
		public string games_set5;
		public string tiebreaker_set1;
		public string tiebreaker_set2;
		public string tiebreaker_set3;
		public string tiebreaker_set4;
		public string tiebreaker_set5;
	}

	[Serializable]
	public class RGMatchDataClass {
		public string url;
		public RGDrawDataClass draw;
		public int round;
		public RGTeamDataClass[] teams;
		/// <summary>
		/// Unlike the draw match, this winner_id has no initializer and reads 0 when not set.
		/// </summary>
		public int winner_id;
		public RGTeamScoreDataClass[] scores;
		public RGLiveStatsMatchLiveStats[] stats;
	}

}

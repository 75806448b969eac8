/*
 * Tennis data classes whose numeric fields start at the RGGlobalConst.NOT_EXIST sentinel instead
 * of 0, so a value the data never set stays distinguishable from a real zero.
 */
using System;

namespace SolveTor.WelnoNexTennisDataAPI {

public class RGDrawMatchUrl {
    public string url1;
    public string url2;
}

public class RGGlobalConst {
    /// <summary>
    /// Sentinel for absent numbers; compare against it before using a stat in arithmetic.
    /// </summary>
    public const int NOT_EXIST = -999999;
}
#region Setup
[Serializable]

public class RGLiveStatsTeamStatDataClass {
    public int team_id = RGGlobalConst.NOT_EXIST;
    public int aces = RGGlobalConst.NOT_EXIST;
    public int double_faults = RGGlobalConst.NOT_EXIST;
    /// <summary>
    /// Float fields take the same sentinel, converted implicitly from int.
    /// </summary>
    public float first_serve_percent = RGGlobalConst.NOT_EXIST;
    public int first_serve_percent_won = RGGlobalConst.NOT_EXIST; 
    public int second_serve_percent_won = RGGlobalConst.NOT_EXIST; 
    public int net_points_won = RGGlobalConst.NOT_EXIST; 
    public int net_points_played = RGGlobalConst.NOT_EXIST; 
    public int break_points_converted = RGGlobalConst.NOT_EXIST; 
    public int break_point_opportunities = RGGlobalConst.NOT_EXIST;
    public int return_points_won = RGGlobalConst.NOT_EXIST; 
    public int return_points_played = RGGlobalConst.NOT_EXIST; 
    public int points_won = RGGlobalConst.NOT_EXIST; 
    public int winners = RGGlobalConst.NOT_EXIST; 
    public int unforced_errors = RGGlobalConst.NOT_EXIST; 
    public float distance_covered = RGGlobalConst.NOT_EXIST; 
}

[Serializable]
public class RGLiveStatsMatchLiveStats {
    public RGLiveStatsTeamStatDataClass[] stats;
}

[Serializable]
public class RGTeamDataClass {
    /// <summary>
    /// Unlike seed, id has no sentinel and defaults to 0.
    /// </summary>
    public int id;
    public RGPlayerDataClass[] players;
    public int seed = RGGlobalConst.NOT_EXIST;
}
#endregion
}

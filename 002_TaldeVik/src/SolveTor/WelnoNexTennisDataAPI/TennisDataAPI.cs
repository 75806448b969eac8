using System;

namespace SolveTor.WelnoNexTennisDataAPI {

public class RGDrawMatchUrl {
    public string url1;
    public string url2;
}

public class RGGlobalConst {
    public const int NOT_EXISIT = -999999;
}
#region Setup
[Serializable]

public class RGLiveStatsTeamStatDataClass {
    public int team_id = RGGlobalConst.NOT_EXISIT;
    public int aces = RGGlobalConst.NOT_EXISIT;
    public int double_faults = RGGlobalConst.NOT_EXISIT;
    public float first_serve_percent = RGGlobalConst.NOT_EXISIT;
    public int first_serve_percent_won = RGGlobalConst.NOT_EXISIT; 
    public int second_serve_percent_won = RGGlobalConst.NOT_EXISIT; 
    public int net_points_won = RGGlobalConst.NOT_EXISIT; 
    public int net_points_played = RGGlobalConst.NOT_EXISIT; 
    public int break_points_converted = RGGlobalConst.NOT_EXISIT; 
    public int break_point_opportunities = RGGlobalConst.NOT_EXISIT;
    public int return_points_won = RGGlobalConst.NOT_EXISIT; 
    public int return_points_played = RGGlobalConst.NOT_EXISIT; 
    public int points_won = RGGlobalConst.NOT_EXISIT; 
    public int winners = RGGlobalConst.NOT_EXISIT; 
    public int unforced_errors = RGGlobalConst.NOT_EXISIT; 
    public float distance_covered = RGGlobalConst.NOT_EXISIT; 
}

[Serializable]
public class RGLiveStatsMatchLiveStats {
    public RGLiveStatsTeamStatDataClass[] stats;
}

[Serializable]
public class RGTeamDataClass {
    public int id;
    public RGPlayerDataClass[] players;
    public int seed = RGGlobalConst.NOT_EXISIT;
}
#endregion
}

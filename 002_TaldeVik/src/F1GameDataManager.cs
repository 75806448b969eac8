/*
 * Keeps a Formula 1 game's database and live database for the shared GameDataManager logic. The
 * setters cast to the F1 types, so only F1 databases may be assigned. SubscribeToEvents pairs each
 * of three event names with a data type and an address under "F1Game". LoadGameLiveDatabase starts
 * the live database as a new object.
 */
using System;

/// <summary>
/// Specific database for F1 games
/// 
/// </summary>
public class F1GameDataManager : GameDataManager
{
    private const string TIMING_EVENT_NAME = "timing";
    private const string LAP_EVENT_NAME = "lap";
    private const string POSITION_EVENT_NAME = "position";

    [UnityEngine.SerializeField]
    private SolveTor.F1GameDatabase gameDatabase;

    [UnityEngine.SerializeField]
    private SolveTor.GameLiveDatabaseF1 gameLiveDatabase;

    public override SolveTor.Database database
    {
        get
        {
            return gameDatabase;
        }
        set
        {
            gameDatabase = (SolveTor.F1GameDatabase)value;
        }
    }

    protected override Type databaseType
    {
        get
        {
            return typeof(SolveTor.F1GameDatabase);
        }
    }

    public override SolveTor.GameLiveDatabase GetLiveDatabase()
    {
        return gameLiveDatabase;
    }

    public override void SetLiveDatabase(SolveTor.GameLiveDatabase newLiveDatabase)
    {
        gameLiveDatabase = (SolveTor.GameLiveDatabaseF1)newLiveDatabase;
    }

    protected override void SubscribeToEvents()
    {
        SubscribeNewEvent(TIMING_EVENT_NAME, typeof(SolveTor.F1DriverTimings), "F1Game|driverTimings");
        SubscribeNewEvent(LAP_EVENT_NAME, typeof(SolveTor.F1LapData), "F1Game|lapData");
        SubscribeNewEvent(POSITION_EVENT_NAME, typeof(SolveTor.F1CarPositions), "F1Game|carPositionsMap");
    }

    protected override void LoadGameLiveDatabase()
    {
        // No default values are filled in, so the live database starts with whatever the type's
        // constructor gives.
        gameLiveDatabase = new SolveTor.GameLiveDatabaseF1();
    }
}

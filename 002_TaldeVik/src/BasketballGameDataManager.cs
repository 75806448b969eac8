/*
 * Keeps a basketball game's database and a live scoreboard, and updates the scoreboard from game
 * events. SubscribeToEvents registers three handlers with DataEventsManager.instance by event
 * name. Each handler changes the score or a team in gameLiveDatabase and passes it to
 * UpdateLiveDatabase. That method puts it back into the live database and calls each live
 * subscriber whose key is part of the change's address. The handlers read the score and teams that
 * LoadGameLiveDatabase sets up.
 */
using System;

/// <summary>
/// Specific database for basketball games
/// 
/// </summary>
public class BasketballGameDataManager : GameDataManager
{
    /// <summary>
    /// These must match the type strings DataEventsManager dispatches on; OnDestroy reuses them so
    /// unsubscribing hits the same keys.
    /// </summary>
    private const string GOAL_EVENT_NAME = "goal";
    private const string FOUL_EVENT_NAME = "foul";
    private const string TIMEOUT_EVENT_NAME = "timeout";

    [UnityEngine.SerializeField]
    private SolveTor.BasketballGameDatabase gameDatabase;

    /// <summary>
    /// Contains the live score for this instance of GameData
    /// </summary>
    [UnityEngine.SerializeField]
    private SolveTor.GameLiveDatabaseBasketball gameLiveDatabase;

    public override SolveTor.GameLiveDatabase GetLiveDatabase()
    {
        return gameLiveDatabase;
    }

    public override void SetLiveDatabase(SolveTor.GameLiveDatabase newLiveDatabase)
    {
        // The cast throws InvalidCastException if given another sport's live database.
        gameLiveDatabase = (SolveTor.GameLiveDatabaseBasketball)newLiveDatabase;
    }

    public override SolveTor.Database database
    {
        get
        {
            return gameDatabase;
        }
        set
        {
            gameDatabase = (SolveTor.BasketballGameDatabase)value;
        }
    }

    protected override Type databaseType
    {
        get
        {
            return typeof(SolveTor.BasketballGameDatabase);
        }
    }

    protected override void SubscribeToEvents()
    {
        DataEventsManager.instance.Subscribe(GOAL_EVENT_NAME, GoalEvent);
        DataEventsManager.instance.Subscribe(FOUL_EVENT_NAME, FoulEvent);
        DataEventsManager.instance.Subscribe(TIMEOUT_EVENT_NAME, TimeoutEvent);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Unsubscribing with the same names and method groups removes the delegates added in
        // SubscribeToEvents.
        DataEventsManager.instance.Unsubscribe(GOAL_EVENT_NAME, GoalEvent);
        DataEventsManager.instance.Unsubscribe(FOUL_EVENT_NAME, FoulEvent);
        DataEventsManager.instance.Unsubscribe(TIMEOUT_EVENT_NAME, TimeoutEvent);
    }

    /// <summary>
    /// Sets the live scoreboard with default values
    /// </summary>
    protected override void LoadGameLiveDatabase()
    {
        // Set the default live scores
        SolveTor.LiveScore newScore = new SolveTor.LiveScore();
        newScore.home = 0;
        newScore.away = 0;

        SolveTor.LiveTeam.Dictionary newTeams = new SolveTor.LiveTeam.Dictionary();
        // Index 0 becomes "home" and 1 "away"; FoulEvent and TimeoutEvent look these keys up from
        // the event's team value.
        for (int i = 0; i < 2; i++)
        {
            SolveTor.LiveTeam newTeam = new SolveTor.LiveTeam();
            newTeam.fouls = 0;
            // Each team starts with two timeouts, which TimeoutEvent lowers by one per event.
            newTeam.timeouts = 2;

            SolveTor.LivePlayer.Dictionary players = new SolveTor.LivePlayer.Dictionary();
            for (int x = 0; x < 3; x++)
            {
                SolveTor.LivePlayer newPlayer = new SolveTor.LivePlayer();
                newPlayer.fouls = 0;

                // Players are keyed "id0", "id1" and "id2"; a foul event's playerID is looked up
                // among these.
                players["id" + x] = newPlayer;
            }
            newTeam.players = players;

            newTeams[(i == 0) ? "home" : "away"] = newTeam;
        }

        gameLiveDatabase = new SolveTor.GameLiveDatabaseBasketball();
        gameLiveDatabase.score = newScore;
        gameLiveDatabase.teams = newTeams;
    }

    /// <summary>
    /// Adds the updated element to the live database and notifies anyone subscribed
    /// </summary>
    private void UpdateLiveDatabase(string address, SolveTor.DynamicDatabaseElement element)
    {
        gameLiveDatabase.ReplaceChildElement(element);

        // Keys are copied so callbacks may subscribe or unsubscribe during the loop, and
        // ContainsKey skips keys an earlier callback removed. A key fires when it is a substring
        // of the address: for "teams|away", keys "teams" and "teams|away" fire but "teams|home"
        // does not.
        foreach (string key in new System.Collections.Generic.List<string>(liveDelegates.Keys))
        {
            if (liveDelegates.ContainsKey(key) && address.Contains(key))
            {
                liveDelegates[key](gameLiveDatabase);
            }
        }

    }

    /// <summary>
    /// Increments the score and notifies any subscribed objects
    /// </summary>
    void GoalEvent(DataEventsManager.GameEvent gameEvent)
    {
        string address = "score";
        SolveTor.LiveScore newScore = gameLiveDatabase.score;

        // Only the home team's name scores for home; any other team value scores for away.
        if (gameEvent.data["team"].ToString() == SolveTor.TeamReference.home.ToString())
        {
            newScore.home++;
        }
        else
        {
            newScore.away++;
        }

        UpdateLiveDatabase(address, newScore);
    }

    void FoulEvent(DataEventsManager.GameEvent gameEvent)
    {
        // The address becomes "teams|home" or "teams|away", so subscribers on that side or on
        // "teams" are told.
        string address = "teams|" + gameEvent.data["team"].ToString();

        SolveTor.LiveTeam newTeam = gameLiveDatabase.teams[gameEvent.data["team"].ToString()];
        string onPlayerID = gameEvent.data["playerID"].ToString();

        newTeam.fouls++;
        newTeam.players[onPlayerID].fouls++;

        UpdateLiveDatabase(address, newTeam);
    }

    void TimeoutEvent(DataEventsManager.GameEvent gameEvent)
    {
        string address = "teams|" + gameEvent.data["team"].ToString();

        SolveTor.LiveTeam newTeam = gameLiveDatabase.teams[gameEvent.data["team"].ToString()];
        newTeam.timeouts--;

        UpdateLiveDatabase(address, newTeam);
    }
}

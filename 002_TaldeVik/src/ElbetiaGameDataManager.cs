/*
 * Elbetia race manager: it gives the shared manager its own database types and maps four race
 * event streams onto element types and live-database addresses. The base Start creates the live
 * database first and only then subscribes, so every queued event merges into an existing object
 * that later comes back through SetLiveDatabase.
 */
using System;
using SolveTor;
using UnityEngine;

public class ElbetiaGameDataManager : GameDataManager
{
    private const string TOP3_POSITIONS_EVENT_NAME = "positionChanged";
    private const string LAP_EVENT_NAME = "lapCompleted";
    private const string RACE_START_EVENT_NAME = "raceStarted";
    private const string FLAG_EVENT_NAME = "flagged";

    [SerializeField]
    private ElbetiaGameDatabase gameDatabase;

    [SerializeField]
    private GameLiveDatabaseElbetia gameLiveDatabase;

    public override Database database {
        get => gameDatabase;
        // The cast throws InvalidCastException if a database of any other type is assigned.
        set => gameDatabase = (ElbetiaGameDatabase) value;
    }

    protected override Type databaseType => typeof(ElbetiaGameDatabase);

    public override GameLiveDatabase GetLiveDatabase() {
        return gameLiveDatabase;
    }

    public override void SetLiveDatabase(GameLiveDatabase newLiveDatabase) {
        gameLiveDatabase = (GameLiveDatabaseElbetia) newLiveDatabase;
    }

    protected override void SubscribeToEvents() {
        // Addresses begin with "ElbetiaGame|", and listeners match them by substring.
        SubscribeNewEvent(TOP3_POSITIONS_EVENT_NAME, typeof(ElbetiaTop3Positions), "ElbetiaGame|top3Positions");
        SubscribeNewEvent(LAP_EVENT_NAME, typeof(ElbetiaCompletedLaps), "ElbetiaGame|laps");
        SubscribeNewEvent(RACE_START_EVENT_NAME, typeof(ElbetiaStartRace), "ElbetiaGame|raceStart");
        SubscribeNewEvent(FLAG_EVENT_NAME, typeof(ElbetiaFlags), "ElbetiaGame|flags");
    }

    protected override void OnDestroy() {
        base.OnDestroy();
    }

    protected override void LoadGameLiveDatabase() {
        // The score is created but not set to 0–0 here, unlike the soccer and tennis managers.
        gameLiveDatabase = new GameLiveDatabaseElbetia();
        gameLiveDatabase.score = new LiveScore();
    }
}

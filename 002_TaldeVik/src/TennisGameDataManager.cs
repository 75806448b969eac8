/*
 * Tennis manager that feeds score and aggregate events into the live database under "TennisGame|"
 * addresses, starting from a 0–0 live score.
 */
using System;
using SolveTor;
using UnityEngine;

public class TennisGameDataManager : GameDataManager
{
    /// <summary>
    /// These are the DataEventsManager subscription keys; the base listener dictionary throws on a
    /// duplicate name.
    /// </summary>
    private const string SCORE_EVENT_NAME = "tennisScore";
    private const string AGGREGATE_DATA_EVENT_NAME = "aggregates";

    [SerializeField]
    private TennisGameDatabase gameDatabase;

    [SerializeField]
    private GameLiveDatabaseTennis gameLiveDatabase;

    public override Database database {
        get => gameDatabase;
        set => gameDatabase = (TennisGameDatabase) value;
    }

    public override GameLiveDatabase GetLiveDatabase() {
        return gameLiveDatabase;
    }

    public override void SetLiveDatabase(GameLiveDatabase newLiveDatabase) {
        // The clone from the deserialization step has the same runtime type, so this cast holds;
        // any other type throws.
        gameLiveDatabase = (GameLiveDatabaseTennis) newLiveDatabase;
    }

    protected override Type databaseType => typeof(TennisGameDatabase);

    protected override void SubscribeToEvents() {
        // The address ends with the event name, so listeners keyed on "tennisScore" or
        // "aggregates" match it.
        SubscribeNewEvent(SCORE_EVENT_NAME, typeof(TennisLiveScore), "TennisGame|" + SCORE_EVENT_NAME);
        SubscribeNewEvent(AGGREGATE_DATA_EVENT_NAME, typeof(TennisAggregateData), "TennisGame|" + AGGREGATE_DATA_EVENT_NAME);
    }

    protected override void OnDestroy() {
        base.OnDestroy();
    }

    /// <summary>
    /// Runs once from the base Start, before SubscribeToEvents, so the score exists before any
    /// event is merged.
    /// </summary>
    protected override void LoadGameLiveDatabase() {
        LiveScore score = new LiveScore();
        score.home = 0;
        score.away = 0;
        gameLiveDatabase = new GameLiveDatabaseTennis();
        gameLiveDatabase.score = score;
    }
}

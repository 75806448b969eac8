/*
 * Soccer manager that routes five event streams into "SoccerGame|" addresses and keeps a live
 * score. After a batch is merged, the live delegate keyed "goals" fires, because
 * "SoccerGame|goals" contains that key, and it rebuilds the score from the latest pass.
 */
using System;
using SolveTor;
using UnityEngine;

public class SoccerGameDataManager : GameDataManager
{
    private const string GOAL_EVENT_NAME = "goal";
    private const string PASS_EVENT_NAME = "pass";
    private const string FOUL_EVENT_NAME = "foul";
    private const string MISS_EVENT_NAME = "miss";
    private const string SAVE_EVENT_NAME = "save";
    
    [SerializeField]
    private SoccerGameDatabase gameDatabase;

    [SerializeField]
    private GameLiveDatabaseSoccer gameLiveDatabase;

    public override Database database {
        get => gameDatabase;
        set => gameDatabase = (SoccerGameDatabase) value;
    }

    public override GameLiveDatabase GetLiveDatabase() {
        return gameLiveDatabase;
    }

    public override void SetLiveDatabase(GameLiveDatabase newLiveDatabase) {
        gameLiveDatabase = (GameLiveDatabaseSoccer) newLiveDatabase;
    }

    protected override Type databaseType => typeof(SoccerGameDatabase);

    protected override void SubscribeToEvents() {
        SubscribeNewEvent(GOAL_EVENT_NAME, typeof(SoccerGoal), "SoccerGame|goals");
        SubscribeNewEvent(PASS_EVENT_NAME, typeof(SoccerPass), "SoccerGame|passes");
        SubscribeNewEvent(FOUL_EVENT_NAME, typeof(SoccerFoul), "SoccerGame|fouls");
        SubscribeNewEvent(MISS_EVENT_NAME, typeof(SoccerMiss), "SoccerGame|misses");
        SubscribeNewEvent(SAVE_EVENT_NAME, typeof(SoccerSave), "SoccerGame|saves");
        // The base deserialization step calls this with the newly swapped-in live database.
        SubscribeLive("goals", HandleGoalEvent);
    }

    protected override void OnDestroy() {
        // Base OnDestroy only unsubscribes event listeners, so the live handler is removed here.
        UnsubscribeLive("goals", HandleGoalEvent);
        base.OnDestroy();
    }

    protected override void LoadGameLiveDatabase() {
        LiveScore score = new LiveScore();
        score.home = 0;
        score.away = 0;
        gameLiveDatabase = new GameLiveDatabaseSoccer();
        gameLiveDatabase.score = score;
    }

    private void HandleGoalEvent(GameLiveDatabase database) {
        GameLiveDatabaseSoccer dbSoccer = (GameLiveDatabaseSoccer) database;
        LiveScore score = gameLiveDatabase.score;

        // With no passes yet, the score keeps its old values but is still republished.
        if (dbSoccer.passes.Count > 0) {
            SoccerEventBase lastPass = dbSoccer.passes[dbSoccer.passes.Count - 1];
            score.home = lastPass.score_home_goals;
            score.away = lastPass.score_away_goals;
        }

        // The address "score" does not contain "goals", so this update does not call this handler
        // again.
        UpdateLiveElement("score", score);
    }
}

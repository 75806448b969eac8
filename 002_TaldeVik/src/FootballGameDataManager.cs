/*
 * Football manager that supplies its database types but subscribes to no events, so nothing is
 * queued and the live database stays as LoadGameLiveDatabase builds it.
 */
using System;
using SolveTor;
using UnityEngine;

public class FootballGameDataManager : GameDataManager
{
    [SerializeField]
    private FootballGameDatabase gameDatabase;

    [SerializeField]
    private GameLiveDatabaseFootball gameLiveDatabase;

    public override Database database {
        get => gameDatabase;
        set => gameDatabase = (FootballGameDatabase) value;
    }

    public override GameLiveDatabase GetLiveDatabase() {
        return gameLiveDatabase;
    }

    public override void SetLiveDatabase(GameLiveDatabase newLiveDatabase) {
        gameLiveDatabase = (GameLiveDatabaseFootball) newLiveDatabase;
    }

    protected override Type databaseType => typeof(FootballGameDatabase);

    /// <summary>
    /// Left empty, which leaves base OnDestroy with no listeners to remove.
    /// </summary>
    protected override void SubscribeToEvents() {
    }

    protected override void OnDestroy() {
        base.OnDestroy();
    }

    protected override void LoadGameLiveDatabase() {
        gameLiveDatabase = new GameLiveDatabaseFootball();
    }
}

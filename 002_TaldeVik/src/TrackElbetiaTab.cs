/*
 * Shows the current and maximum lap on a track tab. maxLaps is set from loaded game data and
 * currentLap from the newest entry of the live laps list, with the handlers added in Awake and
 * removed in OnDestroy.
 */
using SolveTor;
using UnityEngine;
using UnityEngine.UI;


public class TrackElbetiaTab : TabBase
{
    private const string LAPS_ADDRESS = "laps";
    private const string DATA_ADDRESS = "game";

    [SerializeField]
    private Text currentLap;

    [SerializeField]
    private Text maxLaps;

    private void Awake()
    {
        GameDataManager.instance.SubscribeLive(LAPS_ADDRESS, HandleLapChangeEvent);
        GameDataManager.instance.Subscribe(DATA_ADDRESS, HandleDatabaseLoaded);
    }

    private void OnDestroy()
    {
        GameDataManager.instance.UnsubscribeLive(LAPS_ADDRESS, HandleLapChangeEvent);
        GameDataManager.instance.Unsubscribe(DATA_ADDRESS, HandleDatabaseLoaded);
    }

    private void HandleLapChangeEvent(GameLiveDatabase database)
    {
        GameLiveDatabaseElbetia elbetiaLiveDatabase = (GameLiveDatabaseElbetia) database;

        // An empty laps list gives -1 and leaves the label as it was.
        int lastLap = elbetiaLiveDatabase.laps.Count - 1;

        if (lastLap >= 0)
        {
            currentLap.text = elbetiaLiveDatabase.laps[lastLap].numLaps;
        }
    }

    private void HandleDatabaseLoaded(Database database)
    {
        ElbetiaGameDatabase elbetiaDatabase = (ElbetiaGameDatabase) database;

        maxLaps.text = elbetiaDatabase.game.maxLaps;
    }
}

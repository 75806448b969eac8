/*
 * Shows live race information on a tab: current and maximum laps, elapsed race time, the active
 * flag and the top three positions. Awake registers one handler per live address plus a handler
 * for the loaded game data on GameDataManager, and OnDestroy removes the same address and handler
 * pairs. Each live handler casts the incoming database to the Elbetia live type and reads only the
 * newest entry of its list. A race start stores its timestamp in startTime and starts a per-frame
 * coroutine that redraws the elapsed time from it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SolveTor;
using UnityEngine;
using UnityEngine.UI;

public class InfoElbetiaTab : TabBase
{
    private const string LAPS_ADDRESS = "laps";
    private const string FLAGS_ADDRESS = "flags";
    private const string RACE_START_ADDRESS = "raceStart";
    private const string TOP_3_POSITIONS_ADDRESS = "top3Positions";
    private const string DATA_ADDRESS = "game";

    /// <summary>
    /// Flag states the tab can show. SetFlag uses none to hide every flag object, and HandleFlag
    /// maps any unrecognised flag string to it.
    /// </summary>
    public enum FlagsType
    {
        red,
        green,
        yellow,
        white,
        checkered,
        none
    }

    [SerializeField]
    private Text currentLap;

    [SerializeField]
    private Text maxLaps;

    [SerializeField]
    private Text time;

    [SerializeField]
    private Flags flags;

    [SerializeField]
    private Position firstPlace;

    [SerializeField]
    private Position secondPlace;

    [SerializeField]
    private Position thirdPlace;
    private FlagsType currentFlag;
    /// <summary>
    /// Race start read from the newest raceStart entry. TimerRoutine subtracts it from a
    /// millisecond count since 0001-01-01 UTC, so it must be on that same scale for the shown time
    /// to be right.
    /// </summary>
    private long startTime;

    private static Dictionary<string, int> afi;

    /// <summary>
    /// Flag objects assigned in the inspector; SetFlag switches among them so that at most one is
    /// active.
    /// </summary>
    [System.Serializable]
    public class Flags
    {
        public GameObject redFlag;
        public GameObject greenFlag;
        public GameObject yellowFlag;
        public GameObject whiteFlag;
        public GameObject checkeredFlag;
    }

    [System.Serializable]
    public class Position
    {
        public PositionCard card;
    }

    /// <summary>
    /// Text fields for one podium entry, filled from the three pipe-separated parts of a position
    /// string.
    /// </summary>
    [System.Serializable]
    public class PositionCard
    {
        public Text firstName;
        public Text lastName;
        public Text number;
    }

    private void Awake()
    {
        GameDataManager.instance.SubscribeLive(TOP_3_POSITIONS_ADDRESS, HandlePositionChange);
        GameDataManager.instance.SubscribeLive(FLAGS_ADDRESS, HandleFlag);
        GameDataManager.instance.SubscribeLive(RACE_START_ADDRESS, HandleRaceStart);
        GameDataManager.instance.SubscribeLive(LAPS_ADDRESS, HandleLap);
        GameDataManager.instance.Subscribe(DATA_ADDRESS, HandleDatabaseLoaded);
    }

    private void OnDestroy()
    {
        GameDataManager.instance.UnsubscribeLive(TOP_3_POSITIONS_ADDRESS, HandlePositionChange);
        GameDataManager.instance.UnsubscribeLive(FLAGS_ADDRESS, HandleFlag);
        GameDataManager.instance.UnsubscribeLive(RACE_START_ADDRESS, HandleRaceStart);
        GameDataManager.instance.UnsubscribeLive(LAPS_ADDRESS, HandleLap);
        GameDataManager.instance.Unsubscribe(DATA_ADDRESS, HandleDatabaseLoaded);
    }

    private void HandleDatabaseLoaded(Database database)
    {
        ElbetiaGameDatabase elbetiaDatabase = (ElbetiaGameDatabase) database;

        // maxLaps comes from the loaded game data, not the live stream, so it changes only when
        // game data is delivered, not on each lap.
        maxLaps.text = elbetiaDatabase.game.maxLaps;
    }


    private void HandleLap(GameLiveDatabase liveDatabase)
    {
        GameLiveDatabaseElbetia elbetiaLiveDatabase = (GameLiveDatabaseElbetia) liveDatabase;

        // Only the newest lap entry is shown; an empty list gives -1 and leaves the label
        // unchanged.
        int lastLap = elbetiaLiveDatabase.laps.Count - 1;

        if (lastLap >= 0)
        {
            currentLap.text = elbetiaLiveDatabase.laps[lastLap].numLaps;
        }
    }

    private void HandlePositionChange(GameLiveDatabase liveDatabase)
    {
        GameLiveDatabaseElbetia elbetiaLiveDatabase = (GameLiveDatabaseElbetia) liveDatabase;

        int lastPos = elbetiaLiveDatabase.top3Positions.Count - 1;

        string pos1Data = elbetiaLiveDatabase.top3Positions[lastPos].pos1Data;
        string pos2Data = elbetiaLiveDatabase.top3Positions[lastPos].pos2Data;
        string pos3Data = elbetiaLiveDatabase.top3Positions[lastPos].pos3Data;

        // Reads the newest top-three entry. Each string is split on '|' and must give exactly
        // three parts, in the order number, first name, last name: "12|A|B" sets number 12, first
        // name A and last name B. A string with more or fewer parts logs an error and leaves only
        // that card unchanged, while the other two cards are still updated.
        string[] pos1 = pos1Data.Split('|');
        string[] pos2 = pos2Data.Split('|');
        string[] pos3 = pos3Data.Split('|');

        if (pos1.Length == 3)
        {
            firstPlace.card.number.text = pos1[0];
            firstPlace.card.firstName.text = pos1[1];
            firstPlace.card.lastName.text = pos1[2];
        } else
            Debug.LogError("Invalid data for PositionData.pos1");

        if (pos2.Length == 3)
        {
            secondPlace.card.number.text = pos2[0];
            secondPlace.card.firstName.text = pos2[1];
            secondPlace.card.lastName.text = pos2[2];
        }
        else
            Debug.LogError("Invalid data for PositionData.pos2");

        if (pos3.Length == 3)
        {
            thirdPlace.card.number.text = pos3[0];
            thirdPlace.card.firstName.text = pos3[1];
            thirdPlace.card.lastName.text = pos3[2];
        }
        else
            Debug.LogError("Invalid data for PositionData.pos3");
    }

    private void HandleRaceStart(GameLiveDatabase liveDatabase)
    {
        GameLiveDatabaseElbetia elbetiaLiveDatabase = (GameLiveDatabaseElbetia) liveDatabase;

        int lastIndex = elbetiaLiveDatabase.raceStart.Count - 1;

        if (lastIndex >= 0)
        {
            // Only the newest start entry is used, and each call with a non-empty list starts a
            // TimerRoutine through StartPersistentCoroutine.
            startTime = elbetiaLiveDatabase.raceStart[lastIndex].startTimestamp;
            StartPersistentCoroutine(TimerRoutine());
        }
    }

    /// <summary>
    /// Never exits on its own and rewrites the time label once per frame.
    /// </summary>
    private IEnumerator TimerRoutine()
    {
        while (true)
        {
            // Ticks are 100-nanosecond units since 0001-01-01, so dividing by TicksPerMillisecond
            // gives whole milliseconds since that date.
            long currentTime = DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond;
            time.text = TimeToString(currentTime - startTime);

            yield return null;
        }
    }

    /// <summary>
    /// Adds the millisecond duration to the Unix epoch and prints only the clock part, so 3,723,000
    /// ms becomes 01:02:03. Days are dropped: 90,061,000 ms (25 h 1 min 1 s) shows 01:01:01, and a
    /// negative value such as -1000 shows 23:59:59.
    /// </summary>
    private static string TimeToString(long deltaTime)
    {
        return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)
            .AddMilliseconds(deltaTime)
            .ToString("HH:mm:ss");
    }

    private void HandleFlag(GameLiveDatabase liveDatabase)
    {
        GameLiveDatabaseElbetia elbetiaLiveDatabase = (GameLiveDatabaseElbetia) liveDatabase;

        int lastIndex = elbetiaLiveDatabase.flags.Count - 1;

        // Matching on the newest flag entry is exact and case-sensitive, so any other string,
        // "Red" included, hides all flags.
        switch (elbetiaLiveDatabase.flags[lastIndex].flag)
        {
            case "red":
                SetFlag(FlagsType.red);
                break;
            case "green":
                SetFlag(FlagsType.green);
                break;
            case "yellow":
                SetFlag(FlagsType.yellow);
                break;
            case "white":
                SetFlag(FlagsType.white);
                break;
            case "checkered":
                SetFlag(FlagsType.checkered);
                break;
            default:
                SetFlag(FlagsType.none);
                break;
        }
    }

    /// <summary>
    /// Each case sets all five objects explicitly, so the previous flag is cleared without tracking
    /// which one was shown.
    /// </summary>
    private void SetFlag(FlagsType flagType)
    {
        switch (flagType)
        {
            case FlagsType.red:
                flags.redFlag.SetActive(true);
                flags.greenFlag.SetActive(false);
                flags.yellowFlag.SetActive(false);
                flags.whiteFlag.SetActive(false);
                flags.checkeredFlag.SetActive(false);
                break;
            case FlagsType.green:
                flags.redFlag.SetActive(false);
                flags.greenFlag.SetActive(true);
                flags.yellowFlag.SetActive(false);
                flags.whiteFlag.SetActive(false);
                flags.checkeredFlag.SetActive(false);
                break;

            case FlagsType.yellow:
                flags.redFlag.SetActive(false);
                flags.greenFlag.SetActive(false);
                flags.yellowFlag.SetActive(true);
                flags.whiteFlag.SetActive(false);
                flags.checkeredFlag.SetActive(false);
                break;
            case FlagsType.white:
                flags.redFlag.SetActive(false);
                flags.greenFlag.SetActive(false);
                flags.yellowFlag.SetActive(false);
                flags.whiteFlag.SetActive(true);
                flags.checkeredFlag.SetActive(false);
                break;
            case FlagsType.checkered:
                flags.redFlag.SetActive(false);
                flags.greenFlag.SetActive(false);
                flags.yellowFlag.SetActive(false);
                flags.whiteFlag.SetActive(false);
                flags.checkeredFlag.SetActive(true);
                break;
            case FlagsType.none:
                flags.redFlag.SetActive(false);
                flags.greenFlag.SetActive(false);
                flags.yellowFlag.SetActive(false);
                flags.whiteFlag.SetActive(false);
                flags.checkeredFlag.SetActive(false);
                break;
        }
    }
}

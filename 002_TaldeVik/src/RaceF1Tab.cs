/*
 * Drives a live race standings list. When the game database loads, it records the lap count and
 * builds lookups from driver ID to country code and team, and from team name to colour image URL.
 * Each live "driverTimings" update fills the scroller rows in list order from those lookups,
 * creating the rows on the first update. Each live "lapData" update rewrites the current and total
 * lap texts. The timings handler reads the lookups, so the game database must load before timings
 * for those drivers are shown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SolveTor;
using System.Linq;
using TaldeVik.Core;

public class RaceF1Tab : TabBase {
    private enum TeamIndex {
        Home,
        Away
    }

    [System.Serializable] public class DriversDisplay {
        public URLImage selectedRow;
        public ExpandibleScroller scroller;
    }

    [HeaderAttribute("NORSARIA Drivers Tab"), Space]
    [SerializeField]
    private DriversDisplay driversDisplays;
    [SerializeField]
    private Text currLap;
    [SerializeField]
    private Text maxLaps;
    private bool teamsLoaded;
    private bool gamesLoaded;
    private string timingsDataAddress = "driverTimings";
    private string lapsDataAddress = "lapData";
    private string dataAddress = "game";
    /// <summary>
    /// Keyed by driver ID and filled once from the game database. The timing rows read country
    /// codes from it.
    /// </summary>
    private Dictionary<string, string> countryCodeDictionary = new Dictionary<string, string>();
    /// <summary>
    /// Maps driver ID to team name. Row text uses it, and so does the second step of the colour
    /// lookup.
    /// </summary>
    private Dictionary<string, string> teamDictionary = new Dictionary<string, string>();
    /// <summary>
    /// Maps team name to colour image URL. A row resolves its colour in two steps: driver ID, then
    /// team, then this URL.
    /// </summary>
    private Dictionary<string, string> teamColorsURLDictionary = new Dictionary<string, string>();
    public Dictionary<string, string> URLDictionary = new Dictionary<string, string>();
    Color darkGrey = new Color(0.1f, 0.1f, 0.1f);

    /// <summary>
    /// Two live feeds and one one-off database subscription. OnDestroy removes all three with the
    /// same addresses and handlers.
    /// </summary>
    private void Start() {
        GameDataManager.instance.SubscribeLive(timingsDataAddress, HandleTimingsDataChange);
        GameDataManager.instance.SubscribeLive(lapsDataAddress, HandleLapsDataChange);
        GameDataManager.instance.Subscribe(dataAddress, HandleDatabaseLoaded);
    }

    private void OnDestroy() {
        GameDataManager.instance.UnsubscribeLive(timingsDataAddress, HandleTimingsDataChange);
        GameDataManager.instance.UnsubscribeLive(lapsDataAddress, HandleLapsDataChange);
        GameDataManager.instance.Unsubscribe(dataAddress, HandleDatabaseLoaded);
    }

    private void HandleDatabaseLoaded(Database database) {
        F1GameDatabase gameDatabase = (F1GameDatabase)database;
        F1DriversTabData driversTab = gameDatabase.game.driversTabData;
        F1RaceTabData raceTab = gameDatabase.game.raceTabData;

        driversDisplays.selectedRow.SetImage(driversTab.selectedRowURL);
        // Sets an initial total from the game data. Any lapData update later overwrites it.
        maxLaps.text = gameDatabase.game.maxLaps;

        // Dictionary.Add throws on a duplicate key. Driver IDs must therefore be unique, and this
        // handler can fill the maps only once.
        foreach (F1DriverData driverData in driversTab.driverData.GetAllElements()) {
            string curDriverID = driverData.driverID;
            countryCodeDictionary.Add(curDriverID, driverData.countryCode);
            teamDictionary.Add(curDriverID, driverData.team);
        }

        // Team names must be unique for the same reason.
        foreach (F1TeamColors teamColors in raceTab.teamColorImages.GetAllElements()) {
            teamColorsURLDictionary.Add(teamColors.teamName, teamColors.imageURL);
        }
    }

    /// <summary>
    /// Every driverId in the timings must be present in both driver maps, and its team must have a
    /// colour entry, or the indexers throw.
    /// </summary>
    private void HandleTimingsDataChange(GameLiveDatabase database) {
        GameLiveDatabaseF1 gameDatabase = (GameLiveDatabaseF1)database;
        F1DriverTimings timings = gameDatabase.driverTimings;
        GameObject[] drivers = null;
        // CreatedGameObjects is null until the scroller has been initialised. The first update
        // creates as many rows as it has timings and passes an empty row callback. Later updates
        // reuse those rows.
        drivers = driversDisplays.scroller.CreatedGameObjects;
        if (drivers == null) {
            drivers = driversDisplays.scroller.Init(timings.driverTimingsList.Count, (int index) => { });
        }
        // The loop stops at the shorter of rows and timings. Timings beyond the row count are not
        // shown, and rows beyond the timing count keep their previous text.
        for (int i = 0; i < drivers.Length && i < timings.driverTimingsList.Count; i++) {
            F1DriverTimingData curData = timings.driverTimingsList[i];
            RaceF1TabElement curDisplay = drivers[i].GetComponent<RaceF1TabElement>();

            curDisplay.positionText.text = curData.racePosition;

            curDisplay.teamColor.SetImage(teamColorsURLDictionary[teamDictionary[curData.driverId]]);
            curDisplay.nameText.text = curData.fullName;
            curDisplay.countryText.text = countryCodeDictionary[curData.driverId];
            curDisplay.teamText.text = teamDictionary[curData.driverId].ToUpper();
            // The gap is written first and is replaced below for the leader.
            curDisplay.timeText.text = curData.gapToLeader;

            // The pit tag is cleared when a driver is not pitting, because rows are reused between
            // updates.
            if (curData.pitting) {
                curDisplay.pitText.text = "[ <color=#aa0000>PIT</color> ]";
            } else {
                curDisplay.pitText.text = string.Empty;
            }

            // This compares position strings, so only an exact "1" shows "Leader" instead of a
            // gap.
            if (curData.racePosition == "1") {
                curDisplay.timeText.text = "Leader";
            }
            curDisplay.darkBackground.SetActive(i % 2 == 0);
        }
    }

    /// <summary>
    /// Overwrites both lap texts on every update, including the total first set from the game
    /// database.
    /// </summary>
    private void HandleLapsDataChange(GameLiveDatabase database) {
        GameLiveDatabaseF1 gameDatabase = (GameLiveDatabaseF1)database;
        maxLaps.text = gameDatabase.lapData.totalRaceLaps;
        currLap.text = gameDatabase.lapData.currentRaceLap;
    }
}

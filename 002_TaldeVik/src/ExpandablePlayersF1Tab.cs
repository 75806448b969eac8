/*
 * Waits for the game database at the "game" address and fills a single F1 driver panel: the
 * selected-row and background images, the first driver's details and a scroller with one row per
 * driver. Each row shows the car number, the upper-cased last name and the upper-cased team. The
 * scroller's row callback writes the chosen driver into the shared info panel through
 * ApplyPlayerData. Start and OnDestroy pair the subscribe and unsubscribe on the same address.
 */
using UnityEngine;
using UnityEngine.UI;
using SolveTor;
using TaldeVik.Core;
using LorraRex;

public class ExpandablePlayersF1Tab : TabBase {
    /// <summary>
    /// Inspector references for the one drivers panel: the row and background images, the list
    /// scroller and the detail panel it drives.
    /// </summary>
    [System.Serializable] public class DriverDisplay {
        public URLImage selectedRow;
        public URLImage background;
        public ExpandibleScroller scroller;
        public F1DriverInfoDisplay f1DriverInfoDisplay;
    }
    [System.Serializable] public class F1DriverInfoDisplay {
        public Text numberText;
        public URLImage portrait;
        public URLImage flag;
        public Text nameText;
        public Text teamText;
        public Text podiumsText;
        public Text pointsText;
        public Text highestFinishText;
        public Text highestGridText;
        public Text countryText;
    }

    /// <summary>
    /// Labels this field's section in the Unity inspector.
    /// </summary>
    [HeaderAttribute("NORSARIA Drivers Tab"), Space]
    [SerializeField]
    private DriverDisplay driverDisplay;
    private bool teamsLoaded;
    private bool gamesLoaded;
    private string dataAddress = "game";
    private Color darkGrey = new Color(0.1f, 0.1f, 0.1f);

    private void Start() {
        GameDataManager.instance.Subscribe(dataAddress, HandleDatabaseLoaded);
    }
    private void OnDestroy() {
        GameDataManager.instance.Unsubscribe(dataAddress, HandleDatabaseLoaded);
    }

    /// <summary>
    /// The cast throws if a different database type is delivered here. driverData must not be
    /// empty, because driver 0 is shown before any row is chosen.
    /// </summary>
    private void HandleDatabaseLoaded(Database database) {
        F1GameDatabase gameDatabase = (F1GameDatabase)database;
        F1DriversTabData driversTab = gameDatabase.game.driversTabData;

        //set urls
        driverDisplay.selectedRow.SetImage(driversTab.selectedRowURL);
        driverDisplay.background.SetImage(driversTab.backgroundURL);
        ApplyPlayerData(driverDisplay.f1DriverInfoDisplay, driversTab.driverData[0]);
        GameObject[] players = null;
        // The scroller creates one row per driver and returns them. When it calls the callback
        // with a row index, that driver's details replace the panel's contents.
        players = driverDisplay.scroller.Init(driversTab.driverData.Count, (int index) => {
            ApplyPlayerData(driverDisplay.f1DriverInfoDisplay, driversTab.driverData[index]);
        });

        //Create scroll elements
        for (int i = 0; i < players.Length; i++) {
            ExpandablePlayersTabListElement curDisplay = players[i].GetComponent<ExpandablePlayersTabListElement>();
            curDisplay.numberText.text = driversTab.driverData[i].number;
            curDisplay.nameText.text = driversTab.driverData[i].lastName.ToUpper();
            // The meta column shows the team in capitals, so a team stored as "Red" shows as
            // "RED".
            curDisplay.metaText.text = driversTab.driverData[i].team.ToUpper();
            bool curDarkBackgroundState = i % 2 == 0;
            curDisplay.darkBackground.SetActive(curDarkBackgroundState);
        }
    }

    /// <summary>
    /// The number, portrait, flag, name and team are set as plain values. The five stat lines pair
    /// a localized label in grey rich text with a colon and the raw value.
    /// </summary>
    private void ApplyPlayerData(F1DriverInfoDisplay display, F1DriverData driverData) {
        display.numberText.text = driverData.number;
        display.portrait.SetImage(driverData.photoURL);
        display.flag.SetImage(driverData.flagURL);
        display.nameText.text = driverData.firstName + " " + driverData.lastName;
        display.teamText.text = driverData.team;
        display.podiumsText.text = "<color=#969696>" + LocManager.LocalizeString("T3YQWLNV12") + ":</color> " + driverData.podiums;
        display.pointsText.text = "<color=#969696>" + LocManager.LocalizeString("SUO4D38E5C") + ":</color> " + driverData.points;
        display.highestFinishText.text = "<color=#969696>" + LocManager.LocalizeString("7PSYN0W5KG") + ":</color> " + driverData.highestFinish;
        display.highestGridText.text = "<color=#969696>" + LocManager.LocalizeString("7C09WSLQSE") + ":</color> " + driverData.highestGrid;
        display.countryText.text = "<color=#969696>" + LocManager.LocalizeString("SOX7RC3SYW") + ":</color> " + driverData.country;
    }
}

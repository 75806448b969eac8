/*
 * Waits for the game database at the "game" address, then fills one driver panel from the Elbetia
 * drivers data. It sets the selected-row and background images, shows the first driver's details
 * and builds a scrolling list with one row per driver. The row callback given to the scroller
 * writes the chosen driver into the same PlayerInfoDisplay through ApplyPlayerData. Only element 0
 * of teamDisplays is read.
 */
using TaldeVik.Core;
using SolveTor;
using LorraRex;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Driver tab variant using only the first TeamDisplay and the Elbetia database.
/// </summary>
public class ExpandablePlayersElbetiaTab : TabBase {
    private enum TeamIndex {
        Home,
        Away
    }

    [System.Serializable] public class TeamDisplay {
        public URLImage selectedRow;
        public URLImage background;
        public ExpandibleScroller scroller;
        public PlayerInfoDisplay playerInfoDisplay;
    }

    [System.Serializable] public class PlayerInfoDisplay {
        public URLImage portrait;
        public Text nameText;
        public Text positionText;
        public Text numberText;
        public Text ageText;
        public Text makeText;
        public Text hometownText;
        public Text sponsorText;
    }

    /// <summary>
    /// Needs at least one element, because the load handler reads index 0 without a check.
    /// </summary>
    [SerializeField]
    private TeamDisplay[] teamDisplays;
    private bool teamsLoaded;
    private bool gamesLoaded;
    private string dataAddress = "game";
    private Color darkGrey = new Color(0.1f, 0.1f, 0.1f);
    
    /// <summary>
    /// Start subscribes and OnDestroy unsubscribes with the same address and handler, so the
    /// callback is removed when the tab goes away.
    /// </summary>
    private void Start() {
        GameDataManager.instance.Subscribe(dataAddress, HandleDatabaseLoaded);
    }
    private void OnDestroy() {
        GameDataManager.instance.Unsubscribe(dataAddress, HandleDatabaseLoaded);
    }

    /// <summary>
    /// The cast throws if a database of another type arrives at this address. driverData must hold
    /// at least one driver, because index 0 is shown before any row is chosen.
    /// </summary>
    private void HandleDatabaseLoaded(Database database) {
        ElbetiaGameDatabase gameDatabase = (ElbetiaGameDatabase)database;
        ElbetiaDriversTabData driversTab = gameDatabase.game.driversTabData;

        //set urls
        teamDisplays[0].selectedRow.SetImage(driversTab.selectedRowURL);
        teamDisplays[0].background.SetImage(driversTab.backgroundURL);
        ApplyPlayerData(teamDisplays[0].playerInfoDisplay, driversTab.driverData[0]);

        // The row callback inside indexes the outer driversTab, which is the same object passed as
        // driversTabData in the single call below.
        System.Action<ElbetiaDriversTabData, TeamDisplay> action =
            (driversTabData, teamDisplay) => {
                GameObject[] players = null;
                players = teamDisplay.scroller.Init(driversTabData.driverData.Length, (int index) => {
                    ApplyPlayerData(teamDisplay.playerInfoDisplay, driversTab.driverData[index]);
                });

                //create scroll elements
                for (int i = 0; i < players.Length; i++) {
                    ExpandablePlayersTabListElement curDisplay = players[i].GetComponent<ExpandablePlayersTabListElement>();
                    curDisplay.numberText.text = driversTabData.driverData[i].position;
                    curDisplay.nameText.text = driversTabData.driverData[i].lastName.ToUpper();
                    curDisplay.metaText.text = driversTabData.driverData[i].number;
                    // Even rows get the dark background, so rows 0, 2 and 4 are dark and rows 1
                    // and 3 are light.
                    bool curDarkBackgroundState = i % 2 == 0;
                    curDisplay.darkBackground.SetActive(curDarkBackgroundState);
                }
            };

        action(driversTab, teamDisplays[0]);
    }

    /// <summary>
    /// The full name is joined with one space, and the team goes into positionText. Each stat line
    /// is a localized label in a rich-text colour tag, then a colon and the raw value. An age of 31
    /// reads "&lt;color=#f0c419&gt;label:&lt;/color&gt; 31".
    /// </summary>
    private void ApplyPlayerData(PlayerInfoDisplay display, ElbetiaDriverData driverData) {
        display.nameText.text = driverData.firstName + " " + driverData.lastName;
        display.positionText.text = driverData.team;
        display.numberText.text = "<color=#f0c419>" + LocManager.LocalizeString("76E01RMIOU") + ":</color> " + driverData.number;
        display.ageText.text = "<color=#f0c419>" + LocManager.LocalizeString("6UPLV5M65J") + ":</color> " + driverData.age;
        display.makeText.text = "<color=#f0c419>" + LocManager.LocalizeString("DDPV6MRSR9") + ":</color> " + driverData.make;
        display.hometownText.text = "<color=#f0c419>" + LocManager.LocalizeString("KTEAI49K3K") + ":</color> " + driverData.hometown;
        display.sponsorText.text = "<color=#f0c419>" + LocManager.LocalizeString("CFHDXUPBGD") + ":</color> " + driverData.sponsor;
        display.portrait.SetImage(driverData.photoURL);
    }
}

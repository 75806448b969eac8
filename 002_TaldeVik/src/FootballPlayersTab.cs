/*
 * Builds the football players tab. When the game database arrives, it regroups each team's players
 * by platoon and position, then clones one hidden scrolling player list per team and position from
 * a template. Choosing a team or a position shows one of those lists, clicks its first row and
 * fills the shared player card through ApplyPlayerData. The tab tracks which team is showing and,
 * for each team, the last position chosen. It works with FootballPositionSelectionSubPanel, which
 * calls SetSelectedPosition and is told which offense and defense positions the current team
 * fields. Every lookup goes through teamMap, so the database callback must run before any team or
 * position change.
 */
using TaldeVik.Core;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using SolveTor;

public class FootballPlayersTab : TabBase
{

    //Private
    private Dictionary<string, Team> teamMap;
    /// <summary>
    /// IDs taken from the loaded game. Both are used to index teamMap directly, so both must be
    /// keys there.
    /// </summary>
    private string homeTeamID;
    private string awayTeamID;
    /// <summary>
    /// Gate for ApplyPlayerData. It stays false until HandleDatabaseLoaded has built the lists and
    /// buttons.
    /// </summary>
    private bool readyToUpdatePlayerCard;
    /// <summary>
    /// Starts true, so the ChangeTeam(false) call during loading gets past the same-team guard and
    /// shows the away team first.
    /// </summary>
    private bool homeTeamSelected = true;
    /// <summary>
    /// Last position ID chosen for each team, restored when switching back to that team. Both start
    /// as the game's first position.
    /// </summary>
    private string homeTeamPosIDSelected;
    private string awayTeamPosIDSelected;
    /// <summary>
    /// The one player list currently shown. It is hidden before another list is shown, so at most
    /// one list is active at a time.
    /// </summary>
    private GameObject lastPlayerListActive;
    /// <summary>
    /// Per-team map from position ID to its cloned scroller, filled by GeneratePlayerLists.
    /// </summary>
    private TeamPlayerListDisplay homeTeamPlayerListController = new TeamPlayerListDisplay();
    private TeamPlayerListDisplay awayTeamPlayerListController = new TeamPlayerListDisplay();

    //Serialize Fields
    [SerializeField] private TeamButton vbHomeTeam;
    [SerializeField] private TeamButton vbAwayTeam;
    /// <summary>
    /// Template cloned once per team and position. The clones take its parent, local position and
    /// rotation, so they all overlap and are switched with SetActive.
    /// </summary>
    [SerializeField] private ExpandibleScroller scrollerTemplate;
    [SerializeField] private PlayerInfoDisplay playerInfoDisplay;
    [SerializeField] private FootballPositionSelectionSubPanel positionSelectionPanel;
    [SerializeField] private VRButton positionSelectionButton;
    [SerializeField] private Text currentPositionSelection;
    [SerializeField] private Text subPanelCurrentPositionSelection;

    /// <summary>
    /// Data address for GameDataManager. The same string is used for Subscribe and Unsubscribe.
    /// </summary>
    private static string DataAddress = "game";

    /// <summary>
    /// Per-team grouping built by PopulateTeamMap: platoon ID to Platoon, each holding position ID
    /// to Position and its players.
    /// </summary>
    private class Team //this class represent data within of database teams since it is dynamic.
    {
        public FootballTeam fbTeam;
        public Dictionary<string, Platoon> platoonMap = new Dictionary<string, Platoon>();
    }

    private class Platoon //this class represent data within of database positions since it is dynamic.
    {
        public FootballPlatoon fbPlatoon;
        public Dictionary<string, Position> positionMap = new Dictionary<string, Position>();
    }

    private class Position
    {
        public FootballPosition fbPosition;
        /// <summary>
        /// A player listed under several position IDs is added to the list of each of them.
        /// </summary>
        public List<FootballPlayer> players = new List<FootballPlayer>();
    }

    [System.Serializable]
    public class TeamButton
    {
        public VRButton selectionButton;
        public URLImage upImage;
        public URLImage downImage;
        public URLImage selectedImage;
    }

    public class TeamPlayerListDisplay
    {
        public Dictionary<string, ExpandibleScroller> positionPlayerList; //this is dynamically generated based on the position needed
    }

    [System.Serializable]
    public class PlayerInfoDisplay
    {
        public URLImage portrait;
        public URLImage background;
        public Text firstNameText;
        public Text lastNameText;
        public Text positionText;
        public Text numberText;
        public Text classYearText;
        public Text weightText;
        public Text heightText;
        public Text hometownText;
        public Text fullDescriptionText;
        public VRButton vbReadMore;
        public VRButton vbSeePlayer;
        public CanvasGroup profileGroup;
        public CanvasGroup descriptionGroup;
    }

    // Use this for initialization
    void Start()
    {
        // Registers HandleDatabaseLoaded for the game address. OnDestroy removes the same handler.
        GameDataManager.instance.Subscribe(DataAddress, HandleDatabaseLoaded);
    }

    void OnDestroy()
    {
        GameDataManager.instance.Unsubscribe(DataAddress, HandleDatabaseLoaded);
    }

    private void HandleDatabaseLoaded(SolveTor.Database database)
    {
        // Expects a FootballGameDatabase. Everything below reads from currentDB.game.
        FootballGameDatabase currentDB = database as FootballGameDatabase;

        homeTeamID = currentDB.game.homeTeamID;
        awayTeamID = currentDB.game.awayTeamID;

        // Order matters. SetupInterface reads teamMap and the team IDs. The card gate opens only
        // after the lists exist. ChangeTeam(false) then shows the away team's stored position
        // through SetSelectedPosition.
        PopulateTeamMap(currentDB.game);
        SetupInterface(currentDB.game);
        readyToUpdatePlayerCard = true;
        FlipPlayerCard(true);
        ChangeTeam(false);
    }

    /// <summary>
    /// Rebuilds teamMap from scratch by walking every player's position IDs, creating team, platoon
    /// and position entries on first use. A team, platoon or position gets an entry only when some
    /// player references it. Each position goes under the platoon named by its platoonId, so a
    /// position ID occurs at most once per team.
    /// </summary>
    private void PopulateTeamMap(FootballGameData game)
    {
        teamMap = new Dictionary<string, Team>();

        foreach (FootballTeam team in game.teams.GetAllElements()) //this can be assumed with only two team that is for home and away 
        {
            foreach (FootballPlayer player in team.players.GetAllElements())
            {
                foreach (string positionID in player.positionIDs) //all the data here are being reoganized
                //into a coherent table manner for player-interface 
                {
                    FootballPosition pos = game.positions[positionID];
                    FootballPlatoon platoon = game.platoons[pos.platoonId];

                    Team foundTeam;
                    if (!teamMap.TryGetValue(team.id, out foundTeam))
                    {
                        foundTeam = new Team();
                        foundTeam.fbTeam = team;
                        teamMap[team.id] = foundTeam;
                    }

                    Platoon foundPlatoon;
                    if (!foundTeam.platoonMap.TryGetValue(platoon.id, out foundPlatoon))
                    {
                        foundPlatoon = new Platoon();
                        foundPlatoon.fbPlatoon = platoon;
                        foundTeam.platoonMap[platoon.id] = foundPlatoon;
                    }

                    Position foundPosition;
                    if (!foundPlatoon.positionMap.TryGetValue(pos.id, out foundPosition))
                    {
                        foundPosition = new Position();
                        foundPosition.fbPosition = pos;
                        foundPlatoon.positionMap[pos.id] = foundPosition;
                    }

                    foundPosition.players.Add(player);
                }
            }
        }
    }

    /// <summary>
    /// Wires the team buttons, builds both teams' player lists and the position buttons, and hooks
    /// up the card flip buttons. Team button art is set only when its VRButton is assigned, but
    /// teamMap is indexed with both team IDs regardless.
    /// </summary>
    private void SetupInterface(FootballGameData game)
    {
        if (vbHomeTeam.selectionButton != null)
        {
            vbHomeTeam.downImage.SetImage(teamMap[homeTeamID].fbTeam.playersTabData.teamSelectionButtonURL);
            vbHomeTeam.upImage.SetImage(teamMap[homeTeamID].fbTeam.playersTabData.teamSelectionButtonURL);
            vbHomeTeam.selectedImage.SetImage(teamMap[homeTeamID].fbTeam.playersTabData.teamSelectionButtonSelectedURL);
            vbHomeTeam.selectionButton.Init(() => {
                ChangeTeam(true);
            });
        }

        if (vbAwayTeam.selectionButton != null)
        {
            vbAwayTeam.downImage.SetImage(teamMap[awayTeamID].fbTeam.playersTabData.teamSelectionButtonURL);
            vbAwayTeam.upImage.SetImage(teamMap[awayTeamID].fbTeam.playersTabData.teamSelectionButtonURL);
            vbAwayTeam.selectedImage.SetImage(teamMap[awayTeamID].fbTeam.playersTabData.teamSelectionButtonSelectedURL);
            vbAwayTeam.selectionButton.Init(() => {
                ChangeTeam(false);
            });
        }

        //handle dynamically generated positions as well as players

        GeneratePlayerLists(homeTeamID, homeTeamPlayerListController);
        GeneratePlayerLists(awayTeamID, awayTeamPlayerListController);
        lastPlayerListActive = null;
        // Both teams start on the game's first position. If a team has no list for it,
        // SetSelectedPosition returns false and no list shows until another position is picked.
        homeTeamPosIDSelected = game.positions[0].id;
        awayTeamPosIDSelected = game.positions[0].id;
        positionSelectionPanel.GeneratePositionButtons(game);
        // Opens the sub panel on the current team's stored position, and does nothing while the
        // panel is already open. Because the ID passed is not null, OpenSelectPlatoon does not use
        // its second argument here.
        positionSelectionButton.Init(() => 
        {
            if (positionSelectionPanel.IsSelectPositionPanelActive())
            {
                return;
            }

            if (homeTeamSelected)
            {
                positionSelectionPanel.OpenSelectPlatoon(homeTeamPosIDSelected, false);
            }
            else
            {
                positionSelectionPanel.OpenSelectPlatoon(awayTeamPosIDSelected, false);
            }
            
        });
        // The panel starts closed. ChangeTeam and the position button both return early while it
        // is open.
        positionSelectionPanel.SetSelectPanelActive(false);

        playerInfoDisplay.vbReadMore.Init(() => {
            FlipPlayerCard(false);
        });

        playerInfoDisplay.vbSeePlayer.Init(() => {
            FlipPlayerCard(true);
        });

        //Hide template
        scrollerTemplate.gameObject.SetActive(false);
    }

    /// <summary>
    /// Entry point for the team buttons. It returns unchanged when the requested team is already
    /// showing or the position panel is open. Otherwise it hides the current list before
    /// SetChangeTeamUIInfo shows the other team's list.
    /// </summary>
    public void ChangeTeam(bool isFirstTeamSelected)
    {
        if (homeTeamSelected == isFirstTeamSelected || positionSelectionPanel.IsSelectPositionPanelActive())
        {
            return;
        }

        homeTeamSelected = isFirstTeamSelected;

        if (lastPlayerListActive != null)
        {
            lastPlayerListActive.SetActive(false);
        }

        SetChangeTeamUIInfo(homeTeamSelected);
    }

    /// <summary>
    /// Called after homeTeamSelected has been updated. SetSelectedPosition and GetPositionByID read
    /// that field, not this parameter.
    /// </summary>
    private void SetChangeTeamUIInfo(bool isHomeTeamSelected)
    {
        string desiredTeamID;
        string posID;

        if (isHomeTeamSelected)
        {
            desiredTeamID = homeTeamID;
            posID = homeTeamPosIDSelected;
            vbHomeTeam.selectionButton.SetIsSelected(true);
            vbAwayTeam.selectionButton.SetIsSelected(false);
        }
        else
        {
            desiredTeamID = awayTeamID;
            posID = awayTeamPosIDSelected;
            vbAwayTeam.selectionButton.SetIsSelected(true);
            vbHomeTeam.selectionButton.SetIsSelected(false);
        }


        //Sets color on tab
        FootballTeam selectedTeam = teamMap[desiredTeamID].fbTeam;
        playerInfoDisplay.background.SetImage(selectedTeam.playersTabData.backgroundURL);
        //Sets up interface and also gets selected player
        SetSelectedPosition(posID);

        // Filters for the sub panel: the position IDs this team fields in platoons named exactly
        // "Offense" and "Defense". A platoon with another name is ignored. A missing platoon
        // leaves its list null, and the sub panel then shows all of that side's buttons.
        List<string> offensePositions = null;
        List<string> defensePositions = null;

        foreach (Platoon curPlatton in teamMap[desiredTeamID].platoonMap.Values)
        {
            if (curPlatton.fbPlatoon.name == "Offense")
            {
                offensePositions = curPlatton.positionMap.Keys.ToList<string>();
            }
            else if (curPlatton.fbPlatoon.name == "Defense")
            {
                defensePositions = curPlatton.positionMap.Keys.ToList<string>();
            }
        }
        positionSelectionPanel.ModifyPositionButtonsBaseOnTeam(offensePositions, defensePositions);
    }

    /// <summary>
    /// Shows one face of the player card. Both faces are hidden and both buttons locked first, then
    /// the chosen face is shown and its button unlocked, so exactly one face and one button are
    /// usable.
    /// </summary>
    private void FlipPlayerCard(bool displayProfile)
    {
        playerInfoDisplay.profileGroup.alpha = 0;
        playerInfoDisplay.vbReadMore.SetIsLocked(true);
        playerInfoDisplay.descriptionGroup.alpha = 0;
        playerInfoDisplay.vbSeePlayer.SetIsLocked(true);

        if (displayProfile)
        {
            playerInfoDisplay.profileGroup.alpha = 1;
            playerInfoDisplay.vbReadMore.SetIsLocked(false);
        }
        else
        {
            playerInfoDisplay.descriptionGroup.alpha = 1;
            playerInfoDisplay.vbSeePlayer.SetIsLocked(false);
        }
    }

    /// <summary>
    /// Fills the card from one player; called from each list row's click callback. Names, class
    /// year and hometown are upper-cased, with null read as empty. Number, weight and height are
    /// shown as stored. The position label is the abbreviation found in the currently selected
    /// team.
    /// </summary>
    private void ApplyPlayerData(PlayerInfoDisplay display, FootballPlayer playerData, string positionID)
    {
        if(!readyToUpdatePlayerCard)
        {
            return;
        }

        display.firstNameText.text = SetStringToUpper(playerData.firstName);
        display.lastNameText.text = SetStringToUpper(playerData.lastName);
        display.classYearText.text = SetStringToUpper(playerData.classYear);
        display.hometownText.text = SetStringToUpper(playerData.hometown);
        display.positionText.text = GetPositionByID(positionID, true);
        display.numberText.text = playerData.number;
        display.weightText.text = playerData.weight;
        display.heightText.text = playerData.height;
        display.portrait.SetImage(playerData.photoURL);
        // The read more button is shown only when the player has a description, and hidden
        // otherwise.
        if (!string.IsNullOrEmpty(playerData.fullDescription))
        {
            display.fullDescriptionText.text = playerData.fullDescription;
            display.vbReadMore.gameObject.SetActive(true);
        }
        else
        {
            display.vbReadMore.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Creates one scroller per position of the team, keyed by position ID, and fills each row with
    /// the player's number and short name. Every scroller is left inactive; SetSelectedPosition
    /// turns one on.
    /// </summary>
    private void GeneratePlayerLists(string teamID, TeamPlayerListDisplay teamPlayerListController)
    {
        teamPlayerListController.positionPlayerList = new Dictionary<string, ExpandibleScroller>();
        //iterate though the database in order to create and instatitate object into data
        foreach (Platoon platoon in teamMap[teamID].platoonMap.Values)
        {    
            foreach (Position position in platoon.positionMap.Values)
            {
                GameObject newScroller = GameObject.Instantiate(scrollerTemplate.gameObject);
                ExpandibleScroller newExpandableScroller = newScroller.GetComponent<ExpandibleScroller>();
                newScroller.transform.SetParent(scrollerTemplate.transform.parent);
                newScroller.transform.localRotation = scrollerTemplate.transform.localRotation;
                newScroller.transform.localPosition = scrollerTemplate.transform.localPosition;
                
                if (newExpandableScroller.HighlighterImage != null)
                {
                    // Tints the list highlight with this team's image.
                    newExpandableScroller.HighlighterImage.SetImage(teamMap[teamID].fbTeam.playersTabData.highlighterImageURL);
                }

                // Position IDs are unique within a team, as PopulateTeamMap places each position
                // under its single platoon, so Add sees no duplicate here.
                teamPlayerListController.positionPlayerList.Add(position.fbPosition.id, newExpandableScroller);

                GameObject[] finalObjects = null;
                // Copied into a local that the click callback captures, so each list's callback
                // indexes its own position's players.
                Position targetPos = position;
                // Init receives the player count and returns the row objects. The callback's index
                // and i below both follow position.players order.
                finalObjects = newExpandableScroller.Init(targetPos.players.Count, (index) =>
                {
                        FlipPlayerCard(true);
                        ApplyPlayerData(playerInfoDisplay, targetPos.players[index], targetPos.fbPosition.id);
                });

                for (int i = 0; i < finalObjects.Length; i++)
                {
                    ExpandablePlayersTabListElement listElement = finalObjects[i].GetComponent<ExpandablePlayersTabListElement>();
                    
                    if (!string.IsNullOrEmpty(position.players[i].number))
                    {
                        listElement.numberText.text = position.players[i].number;
                    }
                    else
                    {
                        listElement.numberText.text = string.Empty;
                    }

                    // With both names, the row shows the upper-cased first initial plus the last
                    // name as stored, e.g. "jordan" and "Lee" give "J. Lee". With only a last name
                    // it is fully upper-cased, "LEE". Otherwise the row is blank.
                    if (!string.IsNullOrEmpty(position.players[i].firstName) && !string.IsNullOrEmpty(position.players[i].lastName))
                    {
                        listElement.nameText.text = position.players[i].firstName.ToUpper()[0] + ". " + position.players[i].lastName;
                    }
                    else if (!string.IsNullOrEmpty(position.players[i].lastName))
                    {
                        listElement.nameText.text = position.players[i].lastName.ToUpper();
                    }
                    else
                    {
                        listElement.nameText.text = string.Empty;
                    }
                }
                // Clones start hidden; only the selected position's list is switched on later.
                newScroller.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Searches the currently selected team's platoons for the position. initial picks the
    /// abbreviation over the full name, and an unknown ID gives an empty string.
    /// </summary>
    private string GetPositionByID(string positionID, bool initial)
    {
        string teamID = homeTeamID;

        if (!homeTeamSelected)
        {
            teamID = awayTeamID;
        }

        foreach (Platoon curPlatton in teamMap[teamID].platoonMap.Values)
        {
            Position foundPos;
            if (curPlatton.positionMap.TryGetValue(positionID, out foundPos))
            {
                if (initial)
                {
                    return foundPos.fbPosition.abbreviation;
                }
                else
                {
                    return foundPos.fbPosition.name;
                }
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// A null string becomes empty; any other string is upper-cased.
    /// </summary>
    private string SetStringToUpper(string targetString)
    {
        if (targetString != null)
        {
            return targetString.ToUpper();
        }

        return string.Empty;
    }

    /// <summary>
    /// Shows the current team's list for positionID, clicks its first row, updates both position
    /// labels and stores the choice for that team. It returns false and changes nothing when the
    /// team has no list for that position; the sub panel closes only on true.
    /// </summary>
    public bool SetSelectedPosition(string positionID)
    {
        TeamPlayerListDisplay currentTeamDisplay;

        if (homeTeamSelected)
        {
            currentTeamDisplay = homeTeamPlayerListController;
        }
        else
        {
            currentTeamDisplay = awayTeamPlayerListController;
        }

        ExpandibleScroller underlyingObj;
        if (currentTeamDisplay.positionPlayerList.TryGetValue(positionID, out underlyingObj))
        {
            if (lastPlayerListActive != null)
            {
                lastPlayerListActive.SetActive(false);
            }

            underlyingObj.gameObject.SetActive(true);
            lastPlayerListActive = underlyingObj.gameObject;
            // Selects row 0, the position's first player, through the list's VRButtonList.
            underlyingObj.gameObject.GetComponent<VRButtonList>().ClickAButton(0);
            currentPositionSelection.text = GetPositionByID(positionID, true);
            subPanelCurrentPositionSelection.text = currentPositionSelection.text;

            if (homeTeamSelected)
            {
                homeTeamPosIDSelected = positionID;
            }
            else
            {
                awayTeamPosIDSelected = positionID;
            }

            return true;
        }
        return false;
    }
}

/*
 * Runs the pop-up for choosing a position. It clones one button per game position into an offense
 * or a defense panel, spreads each panel's visible buttons evenly across its width, and shows one
 * panel with the current position highlighted. Clicking a position asks
 * FootballPlayersTab.SetSelectedPosition to switch lists, and closes the pop-up if that succeeded.
 * The tab opens it with OpenSelectPlatoon and narrows the visible buttons for each team through
 * ModifyPositionButtonsBaseOnTeam. The offense and defense tabs reopen it on the last position
 * passed in, and moving the pointer away closes it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SolveTor;

public class FootballPositionSelectionSubPanel : MonoBehaviour
{
    [SerializeField] private FootballPlayersTab ourFootballTab;
    [SerializeField] private GameObject positionButtonTemplate;
    [SerializeField] private GameObject offensePositionPanel;
    [SerializeField] private GameObject defensePositionPanel;
    [SerializeField] private VRButton offsenseButton;
    [SerializeField] private VRButton defenseButton;
    [SerializeField] private GameObject positionPanelRoot;
    [SerializeField] private GameObject offenseBackground;
    [SerializeField] private GameObject defenseBackground;

    private HoverDetector hoverDetector;
    /// <summary>
    /// Last position ID passed explicitly to OpenSelectPlatoon. It is reused when a tab button
    /// opens the panel without an ID.
    /// </summary>
    private string lastPositionSelected;

    /// <summary>
    /// Buttons of each panel in creation order, which becomes their left-to-right order after
    /// ReorgPositionButtons.
    /// </summary>
    private List<FootballPositionSelectionButton> offensePositionButtons = new List<FootballPositionSelectionButton>();
    private List<FootballPositionSelectionButton> defensePositionButtons = new List<FootballPositionSelectionButton>();

    private void Awake()
    {
        // Needs a HoverDetector on this GameObject. When the hover ends, the pop-up root is
        // hidden.
        hoverDetector = gameObject.GetComponent<HoverDetector>();
        HoverDetector.HoverDetectorParams param = new HoverDetector.HoverDetectorParams();
        param.listeners = new GameObject[] { gameObject };
        param.xRayCollider = true;
        hoverDetector.Init(param);

        hoverDetector.onHoverEnd += () =>
        {
            positionPanelRoot.SetActive(false);
        };
    }

    // Use this for initialization
    void Start ()
    {
        // The tab buttons pass no ID, so OpenSelectPlatoon falls back to lastPositionSelected.
        // Before any position has been passed, it finds no button and only logs.
        offsenseButton.Init(() =>
        {
            OpenSelectPlatoon(null, true);
        });

        defenseButton.Init(() =>
        {
            OpenSelectPlatoon(null, false);
        });
    }
	
	// Update is called once per frame
	void Update ()
    {
    }

    /// <summary>
    /// Positions whose platoon is not named "Offense" all go to the defense panel. Each clone gets
    /// the template's y, its x is set later by ReorgPositionButtons, and the template is hidden
    /// after the loop.
    /// </summary>
    public void GeneratePositionButtons(FootballGameData game)
    {
        foreach (FootballPosition position in game.positions.GetAllElements())
        {
            GameObject newPositionButtonHolder = Instantiate(positionButtonTemplate);
            FootballPositionSelectionButton newPositionButtonInfo = newPositionButtonHolder.GetComponent<FootballPositionSelectionButton>();
            newPositionButtonInfo.positionID = position.id;
            newPositionButtonInfo.positionText.text = position.abbreviation;

            newPositionButtonInfo.selectPosButton.Init(() =>
            {
                SetTeamPositionSelection(newPositionButtonInfo.positionID, newPositionButtonInfo);
            });

            RectTransform buttonRect = newPositionButtonInfo.rectTran;

            if (game.platoons[position.platoonId].name == "Offense")
            {
                newPositionButtonHolder.transform.SetParent(offensePositionPanel.transform);
                offensePositionButtons.Add(newPositionButtonInfo);
            }
            else
            {
                newPositionButtonHolder.transform.SetParent(defensePositionPanel.transform);
                defensePositionButtons.Add(newPositionButtonInfo);
            }
            
            buttonRect.anchoredPosition3D = new Vector3(0, 0, 0);
            
            buttonRect.anchoredPosition = new Vector2(0, positionButtonTemplate.GetComponent<RectTransform>().anchoredPosition.y);
            buttonRect.localRotation = Quaternion.identity;
            newPositionButtonHolder.SetActive(true);
        }

        ReorgPositionButtons(offensePositionPanel.GetComponent<RectTransform>().rect.size.x, offensePositionButtons);
        ReorgPositionButtons(defensePositionPanel.GetComponent<RectTransform>().rect.size.x, defensePositionButtons);

        positionButtonTemplate.SetActive(false);
    }

    /// <summary>
    /// Re-enables every button, then keeps only those whose ID is in positionFilter and hides the
    /// rest; a null filter keeps all of them. Visible buttons are placed step = width/count apart,
    /// centred on x = 0. For width 600 and 3 buttons, step 200 gives -200, 0, 200. For 4 buttons,
    /// step 150 gives -225, -75, 75, 225. With no visible buttons the loop does not run.
    /// </summary>
    private void ReorgPositionButtons(float panelWidth, List<FootballPositionSelectionButton> buttonTransforms ,List<string> positionFilter = null)
    {
        List<FootballPositionSelectionButton> visibleButtons = new List<FootballPositionSelectionButton>();

        foreach (FootballPositionSelectionButton fpsb in buttonTransforms)
        {
            fpsb.gameObject.SetActive(true);
        }

        if (positionFilter != null)
        {
            foreach (FootballPositionSelectionButton footballPosBut in buttonTransforms)
            {
                if (positionFilter.Contains(footballPosBut.positionID))
                {
                    visibleButtons.Add(footballPosBut);
                }
                else
                {
                    footballPosBut.gameObject.SetActive(false);
                }
            }
        }
        else
        {
            // This is the same list object, not a copy; it is only read below.
            visibleButtons = buttonTransforms;
        }

        float originPos;
        float totalElements = visibleButtons.Count;
        float offsetBetweenTwoElements = panelWidth / totalElements;

        // Both branches give the first x as -step × (count − 1) / 2.
        if (visibleButtons.Count % 2 > 0) //means it is an odd-number
        {
            //if it is an odd number, the middle one will be at 0
            originPos = -offsetBetweenTwoElements * Mathf.Floor(totalElements / 2);
        }
        else
        {
            //If it is an even-number, offset between 2 panel/2
            originPos = -offsetBetweenTwoElements * (totalElements / 2);
            originPos += (offsetBetweenTwoElements / 2);
        }

        for (int i = 0; i < visibleButtons.Count; i++)
        {
            visibleButtons[i].rectTran.anchoredPosition = new Vector2(originPos + (i * offsetBetweenTwoElements), visibleButtons[i].rectTran.anchoredPosition.y);
        }

    }

    private void SetTeamPositionSelection(string positionID, FootballPositionSelectionButton curButton)
    {
        // The pop-up closes only when the tab accepted the position.
        if (ourFootballTab.SetSelectedPosition(positionID))
        {
            positionPanelRoot.SetActive(false);
        }
    }

    /// <summary>
    /// Opens the pop-up on the platoon of the given position and highlights its button. With a null
    /// ID the remembered position is used. If that position belongs to a different platoon than
    /// inSubPanelSwitchToOffensePanel asks for, the requested panel opens with nothing highlighted.
    /// Example: an offense position is remembered and the defense tab is pressed, so the defense
    /// panel opens without a highlight. Only explicit IDs are remembered.
    /// </summary>
    public void OpenSelectPlatoon(string defaultPositionID, bool inSubPanelSwitchToOffensePanel)
    {
        string positionID = defaultPositionID;
        if (defaultPositionID == null)
        {
            positionID = lastPositionSelected;
        }

        FootballPositionSelectionButton outputButton;
        bool positionIsOffense;
        bool result = GetButtonByPosition(positionID, out outputButton, out positionIsOffense);
        
        if (!result)
        {
            Debug.Log("The position does not exists in the position selection panel");
            return;
        }

        if (defaultPositionID == null && positionIsOffense != inSubPanelSwitchToOffensePanel)
        {
            positionIsOffense = inSubPanelSwitchToOffensePanel;
            outputButton = null;
        }

        // Both panels and backgrounds are switched off before the chosen one is enabled. Its
        // buttons are reset to unselected before the highlight is applied.
        positionPanelRoot.SetActive(true);
        offensePositionPanel.SetActive(false);
        defensePositionPanel.SetActive(false);
        offenseBackground.SetActive(false);
        defenseBackground.SetActive(false);

        if (positionIsOffense)
        {
            offensePositionPanel.SetActive(true);
            offenseBackground.SetActive(true);

            foreach (FootballPositionSelectionButton foundButtonImage in offensePositionButtons)
            {
                foundButtonImage.selectedBG.SetActive(false);
                foundButtonImage.unselectedBG.SetActive(true);
            }
        }
        else
        {
            defensePositionPanel.SetActive(true);
            defenseBackground.SetActive(true);

            foreach (FootballPositionSelectionButton foundButtonImage in defensePositionButtons)
            {
                foundButtonImage.selectedBG.SetActive(false);
                foundButtonImage.unselectedBG.SetActive(true);
            }
        }

        if (outputButton != null)
        {
            outputButton.selectedBG.SetActive(true);
        }

        if (defaultPositionID != null)
        {
            lastPositionSelected = defaultPositionID;
        }
    }

    public void SetSelectPanelActive(bool active)
    {
        positionPanelRoot.SetActive(active);
    }

    public bool IsSelectPositionPanelActive()
    {
        // activeInHierarchy is also false when a parent of the root is inactive.
        return positionPanelRoot.activeInHierarchy;
    }

    /// <summary>
    /// Offense buttons are searched first. A null ID matches nothing, so the method returns false
    /// with a null button.
    /// </summary>
    private bool GetButtonByPosition(string positionID, out FootballPositionSelectionButton outButton, out bool isOffense)
    {
        foreach (FootballPositionSelectionButton footballPosBut in offensePositionButtons)
        {
            if (positionID != null && footballPosBut.positionID == positionID)
            {
                outButton = footballPosBut;
                isOffense = true;
                return true;
            }
        }

        foreach (FootballPositionSelectionButton footballPosBut in defensePositionButtons)
        {
            if (positionID != null && footballPosBut.positionID == positionID)
            {
                outButton = footballPosBut;
                isOffense = false;
                return true;
            }
        }

        outButton = null;
        isOffense = false;
        return false;
    }

    /// <summary>
    /// Called on every team change. A null list leaves all of that panel's buttons visible.
    /// </summary>
    public void ModifyPositionButtonsBaseOnTeam(List<string> offensePositions, List<string> defensePositions)
    {
        ReorgPositionButtons(offensePositionPanel.GetComponent<RectTransform>().rect.size.x, offensePositionButtons, offensePositions);
        ReorgPositionButtons(defensePositionPanel.GetComponent<RectTransform>().rect.size.x, defensePositionButtons, defensePositions);
    }
}

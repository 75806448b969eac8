/*
 * Runs a three-button menu in which button 0 changes to the base POV, button 1 to the replays POV
 * and button 2 ends the video and loads the lobby. Start launches a coroutine that waits for
 * button 0 to report initialization, then wires the hover handlers, sets up the buttons for the
 * current POV and starts an endless background fade. SetupButtons runs again on every stadium view
 * change: the current POV's button becomes selected and the others get gaze callbacks. The POV
 * database handler records the IDs those callbacks use and, when no replays POV exists, hides the
 * middle button. currentBackgroundIndex, shared by the hover callbacks and the fade loop, picks
 * the background that fades in.
 */
using TaldeVik;
using SolveTor;
using System.Collections;
using UnityEngine;

public class MenuTab : TabBase
{
    /// <summary>
    /// Alpha change per second in the fade loop, so a full fade from 0 to 1 takes 0.25 s.
    /// </summary>
    const float FADE_SPEED = 4.0f;

    /// <summary>
    /// Hashed once so SetBool calls avoid a string lookup.
    /// </summary>
    private int isDownHash = Animator.StringToHash("isDown");
    private int isHoveringHash = Animator.StringToHash("isHovering");

    [SerializeField]
    private MenuButton[] menuButtons;

    [SerializeField]
	private Transform[] twoButtonPins;

    private bool hoveringOnMenuButton = false;

    /// <summary>
    /// defaultBackgroundIndex is the current POV's background; currentBackgroundIndex is the target
    /// of the fade loop and follows hover.
    /// </summary>
    private int defaultBackgroundIndex;
    private int currentBackgroundIndex;
    private int hoveredButtonCount;

    /// <summary>
    /// Set by HandleDatabaseLoaded; the gaze callbacks read these fields when pressed, not when the
    /// callbacks are built.
    /// </summary>
    private string basePOVID;
    private string replaysPOVID;

    void Start()
    {
        StartPersistentCoroutine(InitCoroutine());

        POVManager.changedStadiumView += HandleChangedStadiumView;
        GameDataManager.instance.Subscribe("povs", HandleDatabaseLoaded);
	}

    void OnDestroy()
    {
        // Removes the same handlers so the static event and the data manager stop calling this
        // destroyed component.
        POVManager.changedStadiumView -= HandleChangedStadiumView;
        GameDataManager.instance.Unsubscribe("povs", HandleDatabaseLoaded);
    }

	[System.Serializable]
    class MenuButton
    {
        /// <summary>
        /// root is what gets moved or hidden in the two-button layout; the gaze button's parent is
        /// shown only while the button is clickable.
        /// </summary>
        public Transform root;
        public VRButton rootButton;
        public Animator rootButtonAnimator;

        [Space]
        public VRButton gazeButton;
        public Animator gazeButtonAnimator;

        public VRButton grayerButton;
        public Animator grayerAnimator;

        [Space]
        public UnityEngine.UI.Image background;
    }

    void HandleChangedStadiumView(GamePOV newPOV)
    {
        SetupButtons();
    }

    void HandleDatabaseLoaded(Database newDatabase)
    {
        GameDatabase newGameDatabase = (GameDatabase)newDatabase;
        // The POV at index 0 is the base view that button 0 returns to from replays.
        basePOVID = newGameDatabase.povs[0].ID;

        bool foundReplays = false;

        // Only the first replays POV is kept; the loop stops there.
        foreach (GamePOV newPOV in newGameDatabase.povs.GetAllElements())
        {
            if (newPOV.isReplays)
            {
                replaysPOVID = newPOV.ID;
                foundReplays = true;
                break;
            }
        }

		// Without a replays POV, button 1 is hidden and buttons 0 and 2 move to the two pins, so
		// both pins must be assigned.
		if (!foundReplays)
		{
			menuButtons[0].root.position = twoButtonPins[0].position;
            menuButtons[1].root.gameObject.SetActive(false);
			menuButtons[2].root.position = twoButtonPins[1].position;
		}
    }

    IEnumerator InitCoroutine()
    {
        // Polls once per frame, checking only button 0's state before setting up all the buttons.
        while (!menuButtons[0].rootButton.isInitialized)
        {
            yield return null;
        }

        InitBackgroundSwitching();
        SetupButtons();
        // The fade loop starts after the indexes are set, so its first frame already moves toward
        // the right background.
        StartPersistentCoroutine(FadeBackgroundCoroutine());
    }

    void SetupButtons()
    {
        GamePOV currentPOV = POVManager.Instance.getCurrentPOV();

        // Button 0 is marked selected first and set again below: unselected in replays, selected
        // otherwise.
        menuButtons[0].rootButton.SetIsSelected(true);

        System.Action backToLobbyCallback = () =>
        {
            POVManager.Instance.EndVideo();
            NetworkedSceneManager.instance.LoadLobby();
        };

        // In replays, button 0 returns to the base POV and button 1 is shown selected; otherwise
        // button 1 switches to the replays POV.
        if (currentPOV.isReplays)
        {
            SetAsUnselectedButton(menuButtons[0], () =>
            {
                POVManager.Instance.ChangePOV(basePOVID, true, true, "MainConsole");
            }, 1);
            SetAsSelectedButton(menuButtons[1]);

            // Setting both indexes makes the fade go straight to this POV's background and gives
            // hover-end a place to return to.
            currentBackgroundIndex = defaultBackgroundIndex = 1;
        }
        else
        {
            SetAsSelectedButton(menuButtons[0]);
            SetAsUnselectedButton(menuButtons[1], () =>
            {
                POVManager.Instance.ChangePOV(replaysPOVID, true, false, "MainConsole");
            }, 0);

            currentBackgroundIndex = defaultBackgroundIndex = 0;
        }

        // The lobby button is always clickable and passes false, so it leaves the other
        // backgrounds' alpha unchanged.
        SetAsUnselectedButton(menuButtons[2], backToLobbyCallback, 2, false);
	}

    /// <summary>
    /// Every background except indexOfBGToShow has its alpha set to 0 at once rather than faded;
    /// for example, index 1 clears backgrounds 0 and 2.
    /// </summary>
    void SetAsUnselectedButton(MenuButton clickableButton, System.Action callback, int indexOfBGToShow, bool hideOtherBackgrounds = true)
    {
        clickableButton.rootButton.SetIsSelected(false);
        clickableButton.gazeButton.transform.parent.gameObject.SetActive(true);
        clickableButton.gazeButton.Init(callback);
        
        if (hideOtherBackgrounds)
        {
            for (int i = 0; i < menuButtons.Length; i++)
            {
                if (i != indexOfBGToShow)
                {
                    menuButtons[i].background.color = new Color(1, 1, 1, 0);
                }
            }
        }
        
    }

    void SetAsSelectedButton(MenuButton clickableButton)
    {
        clickableButton.gazeButton.transform.parent.gameObject.SetActive(false);
        clickableButton.rootButton.SetIsSelected(true);
    }

    /// <summary>
    /// Counts how many buttons are hovered; the background resets only when the count falls back
    /// to zero, so moving straight from one button to the next does not flicker back to the
    /// default.
    /// </summary>
    void InitBackgroundSwitching()
    {
        for (int i = 0; i < menuButtons.Length; i++)
        {
            // Copying i into a local gives each closure its own index; capturing the for-loop
            // variable would leave every callback with the final value.
            int index = i;

            System.Action hoverCallback = () =>
            {
                hoveredButtonCount++;
                menuButtons[index].rootButtonAnimator.SetBool(isHoveringHash, true);
                // Hovering any button, including the lobby button at index 2, moves the background
                // to that button's index.
                currentBackgroundIndex = index;
            };

            System.Action hoverEndedCallback = () =>
            {
                hoveredButtonCount--;
                menuButtons[index].rootButtonAnimator.SetBool(isHoveringHash, false);

                if (hoveredButtonCount == 0)
                {
                    currentBackgroundIndex = defaultBackgroundIndex;
                }
            };

            menuButtons[index].rootButton.hoverDetector.onHoverStart += hoverCallback;
            menuButtons[index].rootButton.hoverDetector.onHoverEnd += hoverEndedCallback;
        }
    }

    IEnumerator FadeBackgroundCoroutine()
    {
        while (true)
        {
            for (int i = 0; i < menuButtons.Length; i++)
            {
                bool isActive = i == currentBackgroundIndex;
                Color menuColor = menuButtons[i].background.color;
                // MoveTowards stops exactly at the target; at 60 fps each step is 4/60, about
                // 0.067, so a fade from 0 to 1 takes 15 frames.
                menuColor.a = Mathf.MoveTowards(menuColor.a, isActive ? 1 : 0, FADE_SPEED * Time.deltaTime);
                menuButtons[i].background.color = menuColor;
            }

            yield return null;
        }
    }
}

/*
 * Builds the game selection screen from the main menu database. The live game, if any, is bound to
 * the live button; every other game goes into pastGames, which is shown three at a time on
 * vodButtons. Arrow buttons page through pastGames by moving indexOfFirstPastGameShown in steps of
 * three, and animator bools drive the transitions between the main menu, the VOD view and
 * scrolling. ChangeVODButtons, SetVODButtons and PrepareVODScrolling share
 * indexOfFirstPastGameShown and indexOfCardToRefresh. Init must supply the selection callback
 * before any card is clicked, since the card handlers call it without a null check.
 */
using System.Collections.Generic;
using SolveTor;
using UnityEngine;
using TaldeVik.Core;
using UnityEngine.UI;

public class GameSelectionUI : Coroutiner
{
	private const int NumberOfVODsShown = 3;

	[Header("Main menu")]
	[SerializeField] private Text pastGamesText;
	[SerializeField] private Transform mainMenu;
	[SerializeField] private Transform vodMenu;
	[SerializeField] private VRButton liveButton;
	[SerializeField] private VRButton vodMenuButton;
	
	[SerializeField, Header("Past Games")] private VRButton[] vodButtons;
	[SerializeField] private Transform[] vodCardTransforms;	
	[SerializeField] private VRButton[] vodScrollerButtons;
	/// <summary>
	/// Five slots from left to right; SetupVODCardPositions places one, two or three cards among
	/// them.
	/// </summary>
	[Tooltip("Card Positions from Left to Right")] [SerializeField] private Transform[] vodCardPositions = new Transform[5];
	[Tooltip("Root folder name for the current app's content")] [SerializeField] private string rootFolderName = string.Empty;
	[SerializeField] private CanvasGroup[] animationCards;

	[SerializeField] private VRButton returnToMainMenuButton;

	[Header("Other scripts manipulated")]
	[SerializeField] private Animator animator;
	[SerializeField] private UIHider loginUIHider;

	[Header("Animation Positions")]
	[SerializeField] private Vector3[] leftPositionForScrolling = new Vector3[3];
	[SerializeField] private Vector3[] restPositionForScrolling = new Vector3[3];
	[SerializeField] private Vector3[] rightPositionForScrolling = new Vector3[3];
	
	public enum PageScrollingDirection
	{
		Left,
		Right
	}

	public enum VODScrollerDisplayedArrows
	{
		None,
		Left,
		Right,
		Both
	}

	List<SolveTor.MainMenuGame> pastGames = new List<SolveTor.MainMenuGame>();
	private VODScrollerDisplayedArrows displayedArrows;

	private int indexOfFirstPastGameShown;
	/// <summary>
	/// The next vodButtons slot that SetVODButtons fills; callers reset it to 0 before writing a
	/// page.
	/// </summary>
	private int indexOfCardToRefresh;
	private System.Action<MainMenuGame>	gameSelectedCallback;
	private string replaysUnavailableString;
	private string replaysAvailableString;

	private bool dataBaseLoaded;
	private bool allGamesActive;

	private static int VodOnlyHash = Animator.StringToHash("VodOnly");
	private static int InVODsHash = Animator.StringToHash("InVODs");
	private static int ScrollLeftHash = Animator.StringToHash("ChangingLeft");
	private static int ScrollRightHash = Animator.StringToHash("ChangingRight");

	void Awake()
	{
		// When this debug flag is set, every game's play button is shown regardless of isActive.
		allGamesActive = DebugCommandManager.Instance.debugCommands.allGamesActive;
		replaysUnavailableString = LorraRex.LocManager.LocalizeString("ULV6HDLPUB");
		replaysAvailableString = LorraRex.LocManager.LocalizeString("6452O71KQR");
	}

	private void Start ()
	{
		MainMenuDataManager.instance.Subscribe("mainMenuGames", RefreshListOfMainMenuGames);

		// Resizes the position arrays to the number of VOD buttons, replacing their serialized
		// contents. Only the rest positions are filled here, from each card's parent.
		restPositionForScrolling = new Vector3[vodButtons.Length];
		leftPositionForScrolling = new Vector3[vodButtons.Length];
		rightPositionForScrolling = new Vector3[vodButtons.Length];

		for (int i = 0; i < vodButtons.Length; i++)
		{
			restPositionForScrolling[i] = vodButtons[i].GetComponent<GameSelectionButton>().parentCard.transform.position;
		}

		vodMenuButton.Init(() => { ShowVODMenu(); } );
		returnToMainMenuButton.Init(() => { ShowMainMenu(); } );

		// Element 0 is the left arrow and element 1 the right, matching the integer values of
		// PageScrollingDirection that ShowVODScrollerButtons uses as indices.
		vodScrollerButtons[0].Init(() => {
			// The current page is copied onto the animation cards before the scroll bool is
			// raised.
			PrepareVODScrolling(PageScrollingDirection.Left);
			animator.SetBool(ScrollLeftHash, true);
		});

		vodScrollerButtons[1].Init(() => {
			PrepareVODScrolling(PageScrollingDirection.Right);
			animator.SetBool(ScrollRightHash, true);
		});
	}

	private void OnDestroy()
	{
		MainMenuDataManager.instance.Unsubscribe("mainMenuGames", RefreshListOfMainMenuGames);
	}

	private void ShowVODMenu()
	{
		//hide login button
		loginUIHider.Hide(null);

		animator.SetBool(InVODsHash, true);
		// Restores the arrow state reached by earlier paging; ShowMainMenu hides the arrows
		// without clearing displayedArrows.
		ShowVODScrollerButtons(displayedArrows);	
	}

	void TurnOnVODOnly(bool settingToVODOnlyMode)
	{
		if (settingToVODOnlyMode)
		{
			animator.SetBool(VodOnlyHash, true);
			animator.SetBool(InVODsHash, true);
			// In VOD-only mode the return button and arrows are hidden, while displayedArrows
			// keeps its value.
			returnToMainMenuButton.gameObject.SetActive(false);
			ShowVODScrollerButtons(VODScrollerDisplayedArrows.None);
			return;
		}

		animator.SetBool(VodOnlyHash, false);
		animator.SetBool(InVODsHash, false);
		returnToMainMenuButton.gameObject.SetActive(true);
	}

	void SetAllButtonsAnimator(int activeInt)
	{
		Animator animator;
		bool enabled = true;

		// Accepts only 1 (enable) and 0 (disable); any other value logs an error and leaves every
		// animator unchanged.
		if (activeInt == 1)
		{
			enabled = true;
		}
		else if(activeInt == 0)
		{
			enabled = false;
		}
		else
		{
			Debug.LogError("SetAllButtonsAnimator's activeInt should be set to 1 or 0 but is set to" + activeInt);
			return;
		}

		// Covers every VOD card's animator plus those of the live card and the VOD menu card.
		foreach (VRButton vodButton in vodButtons)
		{
			animator = vodButton.GetComponent<GameSelectionButton>().parentCard.GetComponent<Animator>();
			animator.enabled = enabled;
		}

		animator = liveButton.GetComponent<GameSelectionButton>().parentCard.GetComponent<Animator>();
		animator.enabled = enabled;

		animator = vodMenuButton.GetComponent<GameSelectionButton>().parentCard.GetComponent<Animator>();
		animator.enabled = enabled;
	}

	void ChangeVODButtons(PageScrollingDirection changingDirection)
	{
		if (changingDirection == PageScrollingDirection.Right)
		{
			// Loop bounds are taken before SetVODButtons moves indexOfFirstPastGameShown, so
			// exactly three cards are written. For example, with 7 past games and the first page
			// at 0, i runs 3..5 and both arrows show. The next press runs 6..8: game 6 sets Left,
			// and slots 7 and 8 hide their cards while Left stays.
			if (indexOfFirstPastGameShown < pastGames.Count)
			{
				indexOfCardToRefresh = 0;

				int newIndexOfFirstPastGameShown = indexOfFirstPastGameShown + NumberOfVODsShown;
				int numberToGo = indexOfFirstPastGameShown + 6;
				 
				for (int i = newIndexOfFirstPastGameShown; i < numberToGo; i++)
				{
					SetVODButtons(i);

					if (i == pastGames.Count - 1)
					{
						displayedArrows = VODScrollerDisplayedArrows.Left;
					}
					else if(i < pastGames.Count - 1)
					{
						displayedArrows = VODScrollerDisplayedArrows.Both;
					}

					ShowVODScrollerButtons(displayedArrows);
				}
			}
			return;
		}

		indexOfCardToRefresh = 0;
		bool firstEpisodeVisible = false;

		int numberToStart = indexOfFirstPastGameShown;

		// The first call moves indexOfFirstPastGameShown back by three. From 3, i runs 0..2, and
		// reaching game 0 leaves only the right arrow; from 6, i runs 3..5 and both arrows show.
		int indexOfFirstPastGameToShow = (indexOfFirstPastGameShown - NumberOfVODsShown);
		for (int i = indexOfFirstPastGameToShow; i < numberToStart; i++)
		{
			SetVODButtons(i);

			if(i == 0)
			{
				firstEpisodeVisible = true;
			}

			if(firstEpisodeVisible)
			{
				ShowVODScrollerButtons(VODScrollerDisplayedArrows.Right);
			}
			else
			{
				ShowVODScrollerButtons(VODScrollerDisplayedArrows.Both);
			}
		}
	}

	private void SetVODButtons(int pastGamesIndex)
	{
		// A call exactly three away from the current first index starts a new page and becomes the
		// first index. Other calls leave it as it is; for example, 0 on the first page stays 0.
		if (Mathf.Abs(pastGamesIndex - indexOfFirstPastGameShown) == NumberOfVODsShown)
		{
			indexOfFirstPastGameShown = pastGamesIndex;
		}

		// Slots past the end of pastGames get their card hidden below.
		if (pastGamesIndex < pastGames.Count) // display game
		{
			// Rebinds this slot to the game at this index; the lambda captures pastGamesIndex, so
			// each card keeps its own game.
			vodButtons[indexOfCardToRefresh].Init(() =>
			{
				gameSelectedCallback(pastGames[pastGamesIndex]);
			});

			GameSelectionButton button = vodButtons[indexOfCardToRefresh].GetComponent<GameSelectionButton>();
			button.parentCard.SetActive(true);

			// The image and play button are set only after the database has loaded.
			if (dataBaseLoaded)
			{
				bool gameActive = allGamesActive || pastGames[pastGamesIndex].isActive;

				button.ShowPlayButton(gameActive);
				button.SetImage(pastGames[pastGamesIndex].imageURL);
			}

			indexOfCardToRefresh++;
			return;
		}

		vodButtons[indexOfCardToRefresh].GetComponent<GameSelectionButton>().parentCard.SetActive(false);
		indexOfCardToRefresh++;
	}

	private void ShowVODScrollerButtons(VODScrollerDisplayedArrows arrows)
	{
		switch (arrows)
		{
			case VODScrollerDisplayedArrows.None:
				vodScrollerButtons[(int)PageScrollingDirection.Left].gameObject.SetActive(false);
				vodScrollerButtons[(int)PageScrollingDirection.Right].gameObject.SetActive(false);
				break;

			case VODScrollerDisplayedArrows.Left:
				vodScrollerButtons[(int)PageScrollingDirection.Left].gameObject.SetActive(true);
				vodScrollerButtons[(int)PageScrollingDirection.Right].gameObject.SetActive(false);
				break;

			case VODScrollerDisplayedArrows.Right:
				vodScrollerButtons[(int)PageScrollingDirection.Left].gameObject.SetActive(false);
				vodScrollerButtons[(int)PageScrollingDirection.Right].gameObject.SetActive(true);
				break;

			case VODScrollerDisplayedArrows.Both:
				vodScrollerButtons[(int)PageScrollingDirection.Left].gameObject.SetActive(true);
				vodScrollerButtons[(int)PageScrollingDirection.Right].gameObject.SetActive(true);
				break;
		}
	}

	void PrepareVODScrolling(PageScrollingDirection direction)
	{
		int cardsToActivate = NumberOfVODsShown;

		// Caps the count at the games left from the current first index; for example, 7 games with
		// a first index of 6 gives 1.
		if (pastGames.Count - indexOfFirstPastGameShown < cardsToActivate)
		{
			cardsToActivate = pastGames.Count - indexOfFirstPastGameShown;
		}

		for (int i = 0; i < animationCards.Length; i++)
		{
			animationCards[i].gameObject.SetActive(false);
		}

		for (int i = indexOfFirstPastGameShown; i < indexOfFirstPastGameShown + cardsToActivate; i++)
		{
			// The modulo maps game indices onto the animation cards; with three cards, game 6 uses
			// card 0.
			int index = i % animationCards.Length;

			animationCards[index].gameObject.SetActive(true);
			animationCards[index].GetComponentInChildren<URLImage>().SetImage(pastGames[i].imageURL);
			animationCards[index].alpha = 1;
			// The real card at the same index turns transparent while its animation copy shows at
			// full opacity.
			vodCardTransforms[index].GetComponent<CanvasGroup>().alpha = 0;
		}
	}

	/// <summary>
	/// Clears both scroll bools that the arrow buttons set.
	/// </summary>
	void SetChangingDirectionToFalse()
	{
		animator.SetBool(ScrollLeftHash, false);
		animator.SetBool(ScrollRightHash, false);
	}

	private void ShowMainMenu()
	{
		animator.SetBool(InVODsHash, false);
		ShowVODScrollerButtons(VODScrollerDisplayedArrows.None);
	}

	private void RefreshListOfMainMenuGames(Database database)
	{
		MainMenuDatabase mainMenuDatabase = (MainMenuDatabase)database;
		// Set before the SetVODButtons calls below, so those calls fill in images and play
		// buttons.
		dataBaseLoaded = true;

		// Each database update rebuilds the list and restarts paging at the first page.
		pastGames.Clear();
		indexOfCardToRefresh = 0;
		indexOfFirstPastGameShown = 0;
		bool gotLiveGame = false;

		for (int i = 0; i < mainMenuDatabase.mainMenuGames.Count; i++)
		{
			SolveTor.MainMenuGame mainMenuGame = mainMenuDatabase.mainMenuGames[i];

			// Past games keep database order. Each live entry rebinds liveButton, so the last live
			// entry wins. mainMenuGame is declared on each pass of the loop, so each callback
			// captures its own game.
			if (!mainMenuGame.isLive)
			{
				pastGames.Add(mainMenuGame);
				continue;
			}

			liveButton.Init(() =>
			{
				gameSelectedCallback(mainMenuGame);
			});

			gotLiveGame = true;

			bool gameActive = allGamesActive || mainMenuGame.isActive;

			liveButton.GetComponent<GameSelectionButton>().ShowPlayButton(gameActive);

			liveButton.GetComponent<GameSelectionButton>().SetImage(mainMenuGame.imageURL);
		}

		SetupVODCardPositions();

		// Shows the right arrow only when there are more than three past games, that is, when a
		// second page exists.
		if (pastGames.Count > NumberOfVODsShown)
		{
			displayedArrows = VODScrollerDisplayedArrows.Right;
			ShowVODScrollerButtons(displayedArrows);
		}

		// Fills the first page; slots beyond pastGames.Count are hidden, so two games hide the
		// third card.
		for (int i = 0; i < NumberOfVODsShown; i++)
		{
			SetVODButtons(i);
		}

		//Set VOD Only if no live game exists
		TurnOnVODOnly(!gotLiveGame);

		if(pastGames.Count <= 0)
		{
			pastGamesText.text = replaysUnavailableString;
			vodMenuButton.gameObject.SetActive(false);
		}
		else
		{
			pastGamesText.text = replaysAvailableString;
			vodMenuButton.gameObject.SetActive(true);
		}
	}

	private void SetupVODCardPositions()
	{
		// Zero games leave the positions as they are. One game goes to center slot 2, two games to
		// slots 1 and 3, and three or more to slots 0, 2 and 4.
		if (pastGames.Count == 1)
		{
			vodCardTransforms[0].position = vodCardPositions[2].position;
		}
		else if (pastGames.Count == 2)
		{
			vodCardTransforms[0].position = vodCardPositions[1].position;
			vodCardTransforms[1].position = vodCardPositions[3].position;
		}
		else if (pastGames.Count >= 3)
		{
			vodCardTransforms[0].position = vodCardPositions[0].position;
			vodCardTransforms[1].position = vodCardPositions[2].position;
			vodCardTransforms[2].position = vodCardPositions[4].position;
		}
	}

	public void Init(System.Action<MainMenuGame> callback)
	{
		gameSelectedCallback = callback;
	}
}

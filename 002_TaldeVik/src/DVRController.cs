/*
 * Drives the DVR controls for the stadium video. When the game database arrives, it decides
 * whether the controls are available. It then picks one menu to show and wires that menu's Live,
 * Rewind and Forward events to seeks on the stadium movie player. On Cardboard, a screen menu is
 * loaded from resources and swapped with the table menu whenever VR mode changes; elsewhere only
 * the table menu is used. Rewinds are counted in currDvrRewindMs against the window from the
 * database, so Rewind locks before the window runs out.
 */
using System;
using UnityEngine;

public class DVRController : MonoBehaviour
{
	private const string ScreenMenuResourcePath = "Prefabs/UI/DVR/DVRScreenMenu";

	/// <summary>
	/// Each Rewind or Forward press seeks by 30 seconds; rewinds also add this amount to
	/// currDvrRewindMs.
	/// </summary>
	private const long RewindMs = 30000;
	private const long ForwardMs = 30000;

	private DVRScreenMenu ScreenMenu;
	[SerializeField] private DVRTableMenu TableMenu;

	private IDVRMenu currentMenu;
	private MoviePlayer moviePlayer;
	private bool isLiveGame;

	/// <summary>
	/// Holds the database's dvrSeconds in milliseconds; a negative value keeps the controls off in
	/// SetDVRActive. currDvrRewindMs sums the rewinds since the last go-live.
	/// </summary>
	private long maxDvrRewindMs;
	private long currDvrRewindMs;
	private bool isDVRActive;
	private bool isDVRAvailable;

	private void Start()
	{
		if(PlatformManager.IsCardboard())
		{
			// Only Cardboard creates the screen menu, so ScreenMenu stays null elsewhere;
			// Subscribe, Unsubscribe and SetDVRActive all check it for null.
			ScreenMenu = Instantiate(Resources.Load<DVRScreenMenu>(ScreenMenuResourcePath));
			CardboardModeSelector.ModeChanged += ModeChangedHandler;
		}
		GameDataManager.instance.Subscribe("povs", HandleDatabaseLoaded);
		moviePlayer = POVManager.Instance.GetStadiumMoviePlayer();

		POVManager.changedStadiumView += PovManagerOnChangedStadiumView;
	}

	/// <summary>
	/// Replays hide the DVR menus; any other view shows them only when the load found DVR
	/// available, subject to the rewind window check in SetDVRActive.
	/// </summary>
	private void PovManagerOnChangedStadiumView(SolveTor.GamePOV gamePov)
	{
		if (gamePov.isReplays)
		{
			SetDVRActive(false);
		}
		else
		{
			SetDVRActive(isDVRAvailable);
		}
	}

	private void SetDVRActive(bool isActive)
	{
		// Needs both the request and a non-negative window; before the database loads, the window
		// is 0, which passes.
		isDVRActive = maxDvrRewindMs >= 0 && isActive;

		if (isDVRActive)
		{
			SetCurrentMenu(GetCurrentMenu());
		}
		else
		{
			TableMenu.SetMenuActive(false);
			if (ScreenMenu != null)
			{
				ScreenMenu.SetMenuActive(false);
			}
		}
	}

	private void OnDestroy()
	{
		GameDataManager.instance.Unsubscribe("povs", HandleDatabaseLoaded);
		CardboardModeSelector.ModeChanged -= ModeChangedHandler;
		POVManager.changedStadiumView -= PovManagerOnChangedStadiumView;

		Unsubscribe(currentMenu);
	}

	private void HandleDatabaseLoaded(SolveTor.Database database)
	{
		// For example, a dvrSeconds of 90 gives a 90000 ms window.
		SolveTor.GameDatabase gameDataBase = (SolveTor.GameDatabase)database;
		isLiveGame = gameDataBase.baseGameData.isLive;
		maxDvrRewindMs = gameDataBase.baseGameData.dvrSeconds * 1000L;

		// Recorded games always offer DVR. Live games also need platform support, which
		// LiveDVRAvailableOnPlatform does not report (it returns false), plus room for one more
		// rewind.
		isDVRAvailable = !isLiveGame || (LiveDVRAvailableOnPlatform() && RewindPossible());
		if (isDVRAvailable)
		{
			SetCurrentMenu(GetCurrentMenu());
			SetDVRActive(true);
		}
		else
		{
			SetDVRActive(false);
		}
	}

	private IDVRMenu GetCurrentMenu()
	{
        if (PlatformManager.IsCardboard())
        {
            // In VR mode the table menu is used, otherwise the screen menu; the cast gives both
            // branches one type.
            return GvrViewer.Instance.VRModeEnabled ? TableMenu : (IDVRMenu)ScreenMenu;
        }
        else
        {
	        return TableMenu;
        }
    }

    private void SetCurrentMenu(IDVRMenu newMenu)
	{
		// Handlers are removed from both menus before they are added to the new one. This keeps a
		// click from firing a handler twice. It also leaves only the new menu visible, since
		// Unsubscribe hides a menu and Subscribe shows it.
		Unsubscribe(ScreenMenu);
		Unsubscribe(TableMenu);

		Subscribe(newMenu);

		newMenu.SetLiveButtonActive(isLiveGame);
		newMenu.SetForwardButtonActive(!isLiveGame);

		// Live starts locked; Rewind is locked when no full 30-second step fits in the window.
		newMenu.SetLiveButtonLocked(true);
		newMenu.SetRewindButtonLocked(!RewindPossible());

		// For live games every button is then hidden, overriding the visibility set just above.
		if (isLiveGame)
		{
			newMenu.SetLiveButtonActive(false);
			newMenu.SetForwardButtonActive(false);
			newMenu.SetRewindButtonActive(false);
		}

		currentMenu = newMenu;
	}

	private void Subscribe(IDVRMenu menu)
	{
		if (menu != null)
		{
			menu.SetMenuActive(true);
			menu.OnGoLiveClick += GoLiveHandler;
			menu.OnRewindClick += RewindHandler;
			menu.OnForwardClick += ForwardHandler;
		}
	}

	private void Unsubscribe(IDVRMenu menu)
	{
		if (menu != null)
		{
			menu.OnGoLiveClick -= GoLiveHandler;
			menu.OnRewindClick -= RewindHandler;
			menu.OnForwardClick -= ForwardHandler;
			menu.SetMenuActive(false);
		}
	}

	private void ModeChangedHandler(bool isVRMode)
	{
		// Menus are swapped only while DVR is active, so a mode change cannot bring back hidden
		// controls.
		if (isDVRActive)
		{
			SetCurrentMenu(GetCurrentMenu());
		}
	}

	private void GoLiveHandler()
	{
		DeviceAnalytics.Instance.LogEvent_VideoBackToLive(((SolveTor.GameDatabase)GameDataManager.instance.database).baseGameData.id, POVManager.Instance.currentPOV.ID, moviePlayer.mediaPlayer.GetCurrentPosition() * 1000L);
		moviePlayer.mediaPlayer.SetLive();
		// Going live clears the rewind count, which makes the whole window available again.
		currDvrRewindMs = 0;
		currentMenu.SetLiveButtonLocked(true);
		currentMenu.SetRewindButtonLocked(!RewindPossible());
	}

	private void RewindHandler()
	{
		DeviceAnalytics.Instance.LogEvent_VideoRewind(((SolveTor.GameDatabase)GameDataManager.instance.database).baseGameData.id, POVManager.Instance.currentPOV.ID, moviePlayer.mediaPlayer.GetCurrentPosition() * 1000L);
		moviePlayer.SeekBy(-RewindMs);

		// With a 90000 ms window, the first rewind brings the count to 30000, and 60000 < 90000
		// keeps Rewind open. The second rewind brings it to 60000; 90000 is not below 90000, so
		// Rewind locks.
		currDvrRewindMs += RewindMs;
		currentMenu.SetLiveButtonLocked(false);
		currentMenu.SetRewindButtonLocked(!RewindPossible());
	}

	private void ForwardHandler()
	{
		DeviceAnalytics.Instance.LogEvent_VideoFastforward(((SolveTor.GameDatabase)GameDataManager.instance.database).baseGameData.id, POVManager.Instance.currentPOV.ID, moviePlayer.mediaPlayer.GetCurrentPosition() * 1000L);
		// Forward leaves the rewind count and the button locks unchanged.
		moviePlayer.SeekBy(ForwardMs);
	}

	private bool RewindPossible()
	{
		// For recorded games rewinding is always possible; for live games it needs room for
		// another full step inside the window.
		return !isLiveGame || (isLiveGame && (currDvrRewindMs + RewindMs) < (maxDvrRewindMs));
	}

	private bool LiveDVRAvailableOnPlatform()
    {
        return false;
	}
}

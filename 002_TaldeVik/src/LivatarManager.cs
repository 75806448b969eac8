/*
 * Seats the local player in the current stadium view and shows other players' avatars in theirs.
 * Photon player custom properties serve as the shared record of view, seat index and seating time.
 * Start waits for the room and a loaded suite, registers for orphaned LivatarController objects,
 * stored by owner ID, and spawns the local one unless in spectator mode.
 * SeatPlayersLivatarInCurrentStadiumView takes the first free seat, moves the camera there,
 * publishes the properties and activates the current view's objects. UpdateLivatarVisual places or
 * hides each avatar from those properties, and property changes or view switches rerun these
 * steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SolveTor;
using UnityEngine;

public class LivatarManager : Coroutiner
{
	/// <summary>
	/// Set in Awake, so the last instance to wake is the one returned.
	/// </summary>
	public static LivatarManager Instance { get; private set; }
	public POVStadiumView currentStadiumView { get; private set; }

	[SerializeField]
	private GameObject cameraRoot;
	[SerializeField]
	private Transform magicWindowTransform;

	private POVStadiumView[] stadiumViews;
	private LivatarController playersLivatarController;

	private Dictionary<int, LivatarController> livatarControllers = new Dictionary<int, LivatarController>();

	/// <summary>
	/// PhotonNetwork.time of the last local seating, -1 until seated; it is compared with other
	/// players' times to decide who keeps a contested seat.
	/// </summary>
	private double lastSeatTime = -1;
	/// <summary>
	/// Every downloaded renderer and material set is kept, so the materials can be reapplied
	/// whenever the local seat changes.
	/// </summary>
	private List<MaterialChangingRenderers> materialChangingRenderers = new List<MaterialChangingRenderers>();

	private class MaterialChangingRenderers
	{
		public UnityEngine.Object[] renderers;
		public UnityEngine.Object[] materials;
	}

	public static event Action<Vector3> povChanged;

	#region Debug Variables
	private bool suiteLoaded = false;
	/// <summary>
	/// The local seat index, used to pick materials and to detect another player claiming the same
	/// seat.
	/// </summary>
	private int seatNumber = 0;
	private int currentDebugSeatIndex = 0;
	#endregion

	#region Unity Event Functions

	void Awake()
	{
		Instance = this;
		SuiteManager.suiteLoaded += HandleSuiteLoaded;
		POVManager.changedStadiumView += HandleChangePOV;
		// Debug key V steps to the next seat and wraps around; with 4 seats, index 3 goes to 0.
		StartPersistentCoroutine(DebugUpdateCoroutine());
	}

	private IEnumerator DebugUpdateCoroutine()
	{
		while (true)
		{
			if (Input.GetKeyDown(KeyCode.V))
			{
				currentDebugSeatIndex++;
				currentDebugSeatIndex %= currentStadiumView.seats.Length;
				SeatPlayersLivatarInCurrentStadiumView(currentDebugSeatIndex);
				POVManager.Instance.RefreshScreen();
			}
			yield return null;
		}
	}

	IEnumerator Start()
	{
		//Wait for RPCs and wait for a suite to have loaded.
		while (!NetworkUtils.inRoom || !suiteLoaded) //A suite must be loaded to update the seat locations.
		{
			yield return null;
		}

		//Listen for new livatars being created, and seat filled/unfilled on this POV.
		string livatarInstanceID = "LivatarController";
		// Registered before the local instantiate below.
		NetworkedResourceManager.instance.RegisterNewOrphanHandler(livatarInstanceID, HandleNewOrphanedLivatar);

		//Create local livatar object and set a location.
		if (!SpectatorCameraController.spectatorMode)
		{
			GameObject newPlayerObject = NetworkedResourceManager.instance.Instantiate("LivatarController", livatarInstanceID);
			Transform livatarAimController = cameraRoot.GetComponentInChildren<Camera>().transform;
			playersLivatarController = newPlayerObject.GetComponent<LivatarController>();
			playersLivatarController.AddTransformController(livatarAimController);
		}

		SeatPlayersLivatarInCurrentStadiumView();
		SuiteLoader.newAssetBundleDownloaded += HandleNewAssetBundleDownloaded;
	}

	void OnDestroy()
	{
		SuiteManager.suiteLoaded -= HandleSuiteLoaded;
		POVManager.changedStadiumView -= HandleChangePOV;
		if (playersLivatarController != null)
		{
			playersLivatarController = null;
		}
		livatarControllers.Clear();
		SuiteLoader.newAssetBundleDownloaded -= HandleNewAssetBundleDownloaded;
	}

	#endregion

	private void HandleNewAssetBundleDownloaded(AssetBundleReferencer referencer)
	{
		UnityEngine.Object[] seatMaterials;
		UnityEngine.Object[] seatMaterialRenderers;
		// Bundles are used only when they provide both references.
		if (referencer.TryGetReference("seatMaterials", out seatMaterials) && referencer.TryGetReference("seatMaterialRenderers", out seatMaterialRenderers))
		{
			MaterialChangingRenderers materialChangingRenderer = new MaterialChangingRenderers();
			materialChangingRenderer.materials = seatMaterials;
			materialChangingRenderer.renderers = seatMaterialRenderers;
			materialChangingRenderers.Add(materialChangingRenderer);
			ChangeRenderersMaterials(materialChangingRenderer);
		}
	}

	/// <summary>
	/// Example: seatNumber 2 with 5 materials puts materials[2] on every renderer in the set.
	/// </summary>
	private void ChangeRenderersMaterials(MaterialChangingRenderers renderers)
	{
		foreach (Renderer renderer in renderers.renderers)
		{
			// seatNumber picks a downloaded material per seat; seats without one keep their
			// current material.
			if (seatNumber < renderers.materials.Length)
			{
				renderer.material = (Material)renderers.materials[seatNumber];
			}
		}
	}

	#region State Changing Functions

	private void HandleSuiteLoaded(POVStadiumView[] views)
	{
		stadiumViews = views;
		suiteLoaded = true;

		//Default to the first stadiumView on start. The minimum stadiumviews in a suite should be 1.
		currentStadiumView = stadiumViews[0];
		// The current view was just set to this same id, so ChangeStadiumView returns at once, and
		// seating is done on the next line.
		ChangeStadiumView(stadiumViews[0].id);
		SeatPlayersLivatarInCurrentStadiumView();
	}

	private void RefreshSeatData()
	{
		// Every seat is cleared, then marked from remote players' properties and from known
		// controllers. The local player is skipped, so its own seat counts as free here.
		foreach (POVStadiumView.Seat seat in currentStadiumView.seats)
		{
			seat.isTaken = false;
		}

		//Custom PlayerList
		foreach (PhotonPlayer usedPlayer in NetworkUtils.playerList)
		{
			if (usedPlayer.isLocal)
				continue;
			if (usedPlayer.customProperties.ContainsKey("STADIUM_VIEW_NUMBER_KEY"))
			{
				string playerPOVID = usedPlayer.customProperties["STADIUM_VIEW_NUMBER_KEY"].ToString();
				bool sameScene = playerPOVID == currentStadiumView.id;
				if (sameScene)
				{
					int otherSeatIndex;
					if (usedPlayer.customProperties.ContainsKey("SEAT_NUMBER_KEY")
						&& int.TryParse(usedPlayer.customProperties["SEAT_NUMBER_KEY"].ToString(), out otherSeatIndex)
						&& otherSeatIndex >= 0 && otherSeatIndex < currentStadiumView.seats.Length)
					{
						// The other player's seat is marked taken; seatNumber stays the local seat.
						currentStadiumView.seats[otherSeatIndex].isTaken = true;
					}
				}
			}
		}
		//Livatar controller list, used to make sure the local controller information is setup correctly as well.
		foreach (int key in livatarControllers.Keys)
		{
			// The local player's controller is excluded.
			if (key != PhotonNetwork.player.ID)
			{
				LivatarController livatarController = livatarControllers[key];
				if (livatarController.currentSeat != null)
				{
					livatarController.currentSeat.isTaken = true;
				}
			}
		}
	}

	private void SeatPlayersLivatarInCurrentStadiumView(int debugSeatIndex = -1) //The debugSeatIndex is for debugging purposes.
	{
		RefreshSeatData();
		//Make sure to include all updated information.
		foreach (LivatarController lc in livatarControllers.Values)
		{
			if (lc.currentSeat != null)
			{
				lc.currentSeat.isTaken = true;
			}
		}

		bool foundSeat = false;
		int seatIndex = -1;
		POVStadiumView.Seat randomSeat = null;

		// A debug index bypasses the taken check.
		if (debugSeatIndex != -1)
		{
			seatIndex = debugSeatIndex;
			foundSeat = true;
			randomSeat = currentStadiumView.seats[debugSeatIndex];
		}
		else
		{
			// The first untaken seat in array order is chosen.
			for (int i = 0; i < currentStadiumView.seats.Length; i++)
			{
				if (!currentStadiumView.seats[i].isTaken)
				{
					randomSeat = currentStadiumView.seats[i];
					seatIndex = i;
					foundSeat = true;
					break;
				}
			}
		}
		if (foundSeat)
		{
			if (!SpectatorCameraController.spectatorMode)
			{
				// The camera root is placed on the head pin and parented to it, and the magic
				// window is turned to match.
				cameraRoot.transform.position = randomSeat.headPin.position;
				cameraRoot.transform.rotation = randomSeat.headPin.rotation;
				magicWindowTransform.transform.rotation = randomSeat.headPin.rotation;

				cameraRoot.transform.SetParent(randomSeat.headPin);

				// Publishes the view id, the seat index as a string and the seating time; other
				// clients react in OnPhotonPlayerPropertiesChanged.
				lastSeatTime = PhotonNetwork.time;
				ExitGames.Client.Photon.Hashtable ht = new ExitGames.Client.Photon.Hashtable
				{
					{ "STADIUM_VIEW_NUMBER_KEY", currentStadiumView.id },
					{ "SEAT_NUMBER_KEY", seatIndex.ToString() },
					{ "SEATING_TIME", lastSeatTime }

				};
				NetworkUtils.player.SetCustomProperties(ht);
				seatNumber = seatIndex;
				foreach (MaterialChangingRenderers renderers in materialChangingRenderers)
				{
					ChangeRenderersMaterials(renderers);
				}

			}

			//Activate the stadium views.
			foreach (POVStadiumView view in stadiumViews)
			{
				bool activate = view == currentStadiumView;
				if (view.isActive != activate)
				{
					foreach (GameObject go in view.activatedObjects)
					{
						go.SetActive(activate);
					}
					view.isActive = activate;
				}
			}

			UpdateLivatarVisual(PhotonNetwork.player);
			// The suite pin is moved to the chosen head position, and povChanged listeners receive
			// the same position.
			currentStadiumView.suitePin.transform.position = randomSeat.headPin.position;

			if (povChanged != null)
			{
				povChanged(randomSeat.headPin.position);
			}
		}
		else
		{
			Debug.LogError("Couldn't find seat in stadium view: " + currentStadiumView.id);
		}

		// The screen is refreshed even when no seat was found.
		POVManager.Instance.RefreshScreen();
	}

	private void HandleNewOrphanedLivatar(NetworkedResource newLivatar)
	{
		LivatarController lc = newLivatar.GetComponent<LivatarController>();
		PhotonPlayer photonPlayer = lc.photonView.owner;
		// Offline, the controller is stored under key 0 instead of an owner ID.
		if (NetworkUtils.offlineMode)
		{
			livatarControllers.Add(0, lc);
		}
		else
		{
			livatarControllers.Add(photonPlayer.ID, lc);
			// Online, the new avatar is placed right away from its owner's current properties.
			UpdateLivatarVisual(photonPlayer);
		}
	}

	private void HandleChangePOV(GamePOV newPOV) //If the StadiumView is changed Globally
	{
		ChangeStadiumView(newPOV.ID);
	}

	private void ChangeStadiumView(string newPOVID)
	{
		// Ignored before a suite has loaded, or when the view is already current.
		if (!suiteLoaded || newPOVID == currentStadiumView.id)
		{
			return;
		}
		bool povFound = false;
		foreach (POVStadiumView view in stadiumViews)
		{
			if (view.id == newPOVID)
			{
				currentStadiumView = view;
				povFound = true;
				break;
			}
		}
		if (!povFound)
		{
			Debug.LogError("Couldn't find stadium view ID: " + newPOVID);
			return;
		}

		// The camera is detached before reseating, so the new seat can re-parent it.
		cameraRoot.transform.SetParent(null);
		SeatPlayersLivatarInCurrentStadiumView(); //Because sometimes Instances is faster than this function, we need to refresh the screen etc

		//Update all the visuals to the new POV.
		foreach (PhotonPlayer player in NetworkUtils.playerList)
		{
			UpdateLivatarVisual(player);
		}
	}

	private void UpdateLivatarVisual(PhotonPlayer player)
	{
		LivatarController lc;
		bool livatarExists = livatarControllers.TryGetValue(player.ID, out lc);

		if (livatarExists)
		{
			POVStadiumView.Seat playerSeat = new POVStadiumView.Seat();
			// A player who has never set a stadium view property is treated as not in the scene.
			bool playerInScene = player.customProperties.ContainsKey("STADIUM_VIEW_NUMBER_KEY") && player.customProperties["STADIUM_VIEW_NUMBER_KEY"].ToString() == currentStadiumView.id;

			if (playerInScene)
			{
				// A missing, unparsable or out-of-range seat hides the avatar at the view's
				// speaker pin; with 3 seats, "3" is out of range because only 0 to 2 are valid.
				int asdf;
				object seatValue = player.customProperties["SEAT_NUMBER_KEY"];
				if (seatValue == null || !int.TryParse(seatValue.ToString(), out asdf) || asdf < 0 || asdf >= currentStadiumView.seats.Length)
				{
					lc.HideVisual(currentStadiumView.speakerPin);
					return;
				}
				playerSeat = currentStadiumView.seats[asdf];
				lc.ShowCreateVisual();
				lc.MoveVisual(playerSeat);
			}
			else
			{
				lc.HideVisual(currentStadiumView.speakerPin);
			}
		}
	}


	#endregion



	#region PhotonNetwork Notifications

	/// <summary>
	/// Only the map entry is removed; the controller object is not destroyed here.
	/// </summary>
	void OnPhotonPlayerDisconnected(PhotonPlayer player)
	{

		if (livatarControllers.ContainsKey(player.ID))
		{
			livatarControllers.Remove(player.ID);
		}
		// Only other players' departures produce a notification, using their profile name and icon
		// when profile data is available.
		if (player.ID != NetworkUtils.player.ID)
		{
			NotificationUI.NotificationParameters np = new NotificationUI.NotificationParameters();
			ProfileManager.ProfileData data = ProfileManager.GetProfileData(player);
			if (data == null)
			{
				np.text = "A fan has left the room";
			}
			else
			{
				np.text = data.playerName + " has left the room";
				np.spriteImageName = ProfileIconManager.instance.iconSpriteResourcePath + data.imageName;
			}

			NotificationUI.instance.CreateNotification(np);
		}
	}

	void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps) //This for fullfilling remote seats etc
	{
		PhotonPlayer player = playerAndUpdatedProps[0] as PhotonPlayer;
		ExitGames.Client.Photon.Hashtable propertiesThatChanged = playerAndUpdatedProps[1] as ExitGames.Client.Photon.Hashtable;

		// Only seat or view changes affect seating.
		if (propertiesThatChanged.ContainsKey("SEAT_NUMBER_KEY") || propertiesThatChanged.ContainsKey("STADIUM_VIEW_NUMBER_KEY"))
		{
			RefreshSeatData();
			UpdateLivatarVisual(player);

			//Re-draw the scene if the time is different.
			string stadiumID = propertiesThatChanged["STADIUM_VIEW_NUMBER_KEY"].ToString();
			// Checks whether a remote player in this view has just claimed a seat with a seating
			// time attached.
			if (!NetworkUtils.offlineMode && player.ID != PhotonNetwork.player.ID && stadiumID == currentStadiumView.id && propertiesThatChanged.ContainsKey("SEATING_TIME"))
			{
				double otherPlayerSeatTime = double.Parse(propertiesThatChanged["SEATING_TIME"].ToString());
				// Example: the other player sat at 100.2 in seat "4" while the local player sat at
				// 100.5 in seat 4; the earlier sitter keeps it, and the local player reseats after
				// RefreshSeatData has counted seat 4 as taken.
				if (otherPlayerSeatTime < lastSeatTime && propertiesThatChanged.ContainsKey("SEAT_NUMBER_KEY") && propertiesThatChanged["SEAT_NUMBER_KEY"].ToString() == seatNumber.ToString())
				{
					SeatPlayersLivatarInCurrentStadiumView();

				}
			}
		}
	}

	#endregion
}

/*
 * Loads one suite prefab for each POV in the game database's POV list and places it under
 * suiteParent. It then fits each suite with networked menus and navigation buttons. Only the first
 * database delivery runs setup. That delivery maps the stadium and replay POV types to POV ids,
 * then starts a coroutine that waits half a second. The coroutine sets up each POV in turn: load,
 * reparent, menus, navigation buttons, window. After every POV it raises suiteLoaded with all
 * stadium views. Orphan handler ids and stadium-change handlers are recorded so that OnDestroy can
 * remove them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SuiteManager : MonoBehaviour
{
    public static string SUITE_WINDOWS_RESOURCE_DIRECTORY = "Prefabs/Suites/Windows/";
    public static string SUITE_EMPTY_WINDOW_ID = string.Empty;
    private const string SUITE_RESOURCE_DIRECTORY = "Prefabs/Suites/";
    /// <summary>
    /// Raised after every POV's suite is set up, with the views in POV list order.
    /// </summary>
    public static System.Action<POVStadiumView[]> suiteLoaded;
    [SerializeField] public Transform suiteParent;
    [SerializeField] public GameObject povPrefab;
    [SerializeField] public GameObject navigationButtonPrefab;
    [SerializeField] private bool oneTableMenuPerUserMode = false;
    [SerializeField] private Transform playerCameraRootTransform;

    // Output
    [SerializeField] StadiumInfoView stadiumInfoView;
    /// <summary>
    /// Filled in POV list order by SetupSuite. Menu handlers search this list by POV id when the
    /// stadium view changes.
    /// </summary>
    List<POVStadiumView> stadiumViews;

    // Working data
    private HashSet<string> generatedMenuTypes;
    /// <summary>
    /// Maps the Stadium and Replay pin types to the POV id their navigation buttons switch to;
    /// built by SetupPOVIdMap.
    /// </summary>
    private Dictionary<POVStadiumView.POVType, string> suitePOVIdMap;

    // cached stuff
    private bool firstInitSuite = true;
    /// <summary>
    /// Handlers added to POVManager.changedStadiumView, kept so that OnDestroy can remove each one.
    /// </summary>
    private List<System.Action<SolveTor.GamePOV>> povChangedCallbacks;

    // Orphan handling
    // If we don't remove unregister the orphans, the manager will complain
    // when the next set of POVStadiumViews are loaded
    List<string> registeredOrphanIds;

    /// <summary>
    /// Real-time start, used to report how many seconds the player stayed when leaving through the
    /// exit button.
    /// </summary>
    float gameStartTime;

    void Start()
    {
        gameStartTime = Time.realtimeSinceStartup;
        this.generatedMenuTypes = new HashSet<string>();
        this.povChangedCallbacks = new List<System.Action<SolveTor.GamePOV>>();
        this.registeredOrphanIds = new List<string>();
        GameDataManager.instance.Subscribe("povs", this.HandleDatabaseLoaded);
    }

    void OnDestroy()
    {

        // The resource manager may already be gone during teardown, so orphan handlers are
        // unregistered only while it still exists.
        if (NetworkedResourceManager.instance != null)
        {
            
            foreach (var id in registeredOrphanIds)
            {
                NetworkedResourceManager.instance.UnregisterOrphanHandler(id);
            }
        }

        foreach (var callback in this.povChangedCallbacks)
        {
            POVManager.changedStadiumView -= callback;
        }
        GameDataManager.instance.Unsubscribe("povs", this.HandleDatabaseLoaded);
    }

    void HandleDatabaseLoaded(SolveTor.Database database)
    {
        // Later deliveries of the POV data are ignored, so suites are never loaded twice.
        if (this.firstInitSuite)
        {
            var gameDatabase = (SolveTor.GameDatabase)database;

            var povList = gameDatabase.povs.GetAllElements();
            this.SetupPOVIdMap(povList);
            this.StartCoroutine(this.LoadSuites(povList));
            this.firstInitSuite = false;
        }
    }

    void SetupPOVIdMap(IEnumerable<SolveTor.GamePOV> povList)
    {
        this.suitePOVIdMap = new Dictionary<POVStadiumView.POVType, string>();
        foreach (var pov in povList)
        {
            // Replay ends up with the last replay POV in the list and Stadium with the first
            // non-replay POV. For [A, R1, B, R2], where R marks replays, Stadium maps to A and
            // Replay to R2.
            if (pov.isReplays)
            {
                this.suitePOVIdMap[POVStadiumView.POVType.Replay] = pov.ID;
            }
            else if (!this.suitePOVIdMap.ContainsKey(POVStadiumView.POVType.Stadium))
            {
                this.suitePOVIdMap[POVStadiumView.POVType.Stadium] = pov.ID;
            }
        }
    }

    IEnumerator LoadSuites(IEnumerable<SolveTor.GamePOV> povList)
    {
        this.stadiumViews = new List<POVStadiumView>();
        yield return new WaitForSeconds(0.5f);
        foreach (var currentPOV in povList)
        {
            /// Needs to load when first entering the room, and when other users load the suite.
            /// Although you should be able to find this in a Photon List, updated if the photon lists
            /// do not have the prop on them (Which is probably just late joining),
            yield return this.SetupSuite(currentPOV);
        }

        if (suiteLoaded != null)
        {
            suiteLoaded(this.stadiumViews.ToArray());
        }

        yield break;
    }

    IEnumerator SetupSuite(SolveTor.GamePOV pov)
    {
        GameObject newSuite = null;
        // SuiteLoader hands the spawned suite back through the callback. It is set by the time
        // this nested coroutine finishes.
        yield return StartCoroutine(SuiteLoader.Instance.Load(pov.unity_assets, (GameObject value) => { newSuite = value; }, pov.ID));

        // Reparent suite and object in expected position
        ReparentAndNormalize(newSuite.transform, this.suiteParent);

        // Create pin lists for stadium view
        var stadiumView = newSuite.GetComponent<POVStadiumView>();
        this.stadiumViews.Add(stadiumView);
        // This id is what the stadium-change handlers match against the new POV's ID.
        stadiumView.id = pov.ID;

        yield return CreateUI(pov, stadiumView);
        yield return CreateNavigationButtons(stadiumView);

        yield return StartCoroutine(SuiteLoader.Instance.LoadWindow(pov.unity_assets, newSuite, null));
    }

    IEnumerator CreateUI(SolveTor.GamePOV pov, POVStadiumView stadiumView)
    {
        foreach (var currentPin in stadiumView.uiPins)
        {
            Transform pin = currentPin.pin;
            var menuType = currentPin.menuType;
            // The network id joins the menu type and the POV id; type M on POV 7 gives M7. This
            // keeps the id distinct per menu type and suite.
            string newUIID = currentPin.menuType + pov.ID;

            // Replicated menus get one networked instance per pin, attached to that pin when the
            // resource arrives.
            if (currentPin.replicateUI)
            {
                registeredOrphanIds.Add(newUIID);
                NetworkedResourceManager.instance.RegisterNewOrphanHandler(newUIID, (newResource) =>
                {
                    ReparentAndNormalize(newResource.transform, pin);
                });
                NetworkedResourceManager.instance.Instantiate(currentPin.menuType, newUIID);

            }
            else if (!this.generatedMenuTypes.Contains(menuType))
            {
                // A non-replicated menu type is created only once across all suites. It first sits
                // on the pin where it was first met, then follows the stadium view to whichever
                // suite is shown.
                this.generatedMenuTypes.Add(menuType);
                registeredOrphanIds.Add(newUIID);
                NetworkedResourceManager.instance.RegisterNewOrphanHandler(newUIID, (newResource) =>
                {
                    ReparentAndNormalize(newResource.transform, pin);

                    // Moves the menu to the first pin of its type in the view whose id matches the
                    // new POV. If no view or pin matches, the menu stays where it is.
                    System.Action<SolveTor.GamePOV> changed =
                        (SolveTor.GamePOV newPOV) =>
                        {
                            foreach (var sv in this.stadiumViews)
                            {
                                if (sv.id == newPOV.ID)
                                {
                                    foreach (var targetPin in sv.uiPins)
                                    {
                                        if (targetPin.menuType == menuType)
                                        {
                                            ReparentAndNormalize(newResource.transform, targetPin.pin);
                                            return;
                                        }
                                    }
                                }
                            }
                        };
                    
                    POVManager.changedStadiumView += changed;
                    this.povChangedCallbacks.Add(changed);
                });
                NetworkedResourceManager.instance.Instantiate(currentPin.menuType, newUIID);
            }
            // One pin is handled per frame.
            yield return null;
        }
    }

    /// <summary>
    /// Creates nav buttons, pins must be of type SuiteManager.POVPin
    /// </summary>
    IEnumerator CreateNavigationButtons(POVStadiumView stadiumView)
    {
        foreach (var currentPin in stadiumView.povPins)
        {
            // Each POV pin gets a local, non-networked button that is normalized onto the pin.
            var newButton = GameObject.Instantiate(this.navigationButtonPrefab);
            var navButtonUI = newButton.GetComponent<NavigationButtonUI>();
            navButtonUI.ClearIcons();

            ReparentAndNormalize(newButton.transform, currentPin.pin);
            POVStadiumView.POVType pinType = currentPin.type;
            POVStadiumView.ArrowDirection arrowDir = currentPin.arrowDir;

            if (pinType == POVStadiumView.POVType.Stadium || pinType == POVStadiumView.POVType.Replay)
            {
                // If the database had no POV of this type, SetupPOVIdMap has no entry for it and
                // the button is left without a target.
                string povID;
                if (!this.suitePOVIdMap.TryGetValue(pinType, out povID))
                {
                    continue;
                }
                navButtonUI.POVID = povID;

                // The button is registered with POVManager and shows the players already in that
                // POV.
                POVManager.Instance.AddNewPinnedPOVButton(navButtonUI);

                navButtonUI.SetProfiles(POVManager.Instance.GetPlayersInPOV(povID));

                navButtonUI.Init(pinType, arrowDir, () =>
                {
                    // The back transition name depends on which type of pin was pressed.
                    var backTransitionName = string.Empty;
                    if(pinType == POVStadiumView.POVType.Stadium)
                    {
                        backTransitionName = "BackToStadiumButton";
                    }
                    else
                    {
                        backTransitionName = "BackwallReplayButton";
                    }
                    
                    POVManager.Instance.ChangePOV(povID, true, false, backTransitionName);
                });
            }
            else if (pinType == POVStadiumView.POVType.ExitSuite)
            {
                navButtonUI.Init(pinType, arrowDir, () =>
                {
                    // The exit runs only after the camera fade finishes. Cached URL images and
                    // unused assets are freed before the lobby loads. The exit is then logged with
                    // the seconds since Start.
                    DarkenerEffect.TryDarkenerFade("camera", true, () =>
                    {
                        var baseGameId = ((SolveTor.GameDatabase)(GameDataManager.instance.database)).baseGameData.id;
                        URLImagesManager.ClearPrecachedImages();
                        Resources.UnloadUnusedAssets();
                        NetworkedSceneManager.instance.LoadLobby();
                        var timeInSeconds = Time.realtimeSinceStartup - gameStartTime;

                        DeviceAnalytics.Instance.LogEvent_GameExited(baseGameId, timeInSeconds, "BackwallExitButton");
                    });
                });
            }
        }

        // The buttons are built at once when this is called. The caller's yield on the returned
        // null then waits one frame.
        return null;
    }

    void ReparentAndNormalize(Transform child, Transform newParent)
    {
        // After reparenting, the local position, rotation and scale are reset. The child then
        // matches the parent's pose exactly, whatever its previous world pose was.
        child.SetParent(newParent);
        child.localPosition = Vector3.zero;
        child.localRotation = Quaternion.identity;
        child.localScale = Vector3.one;
    }
}

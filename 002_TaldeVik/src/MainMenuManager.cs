/*
 * Shows and hides named menu panels through animator triggers, and drives the startup flow that
 * loads the main-menu database. Start fades the camera in, then either warns about mobile data or
 * loads; loading activates the startWith menu and then starts a refresh loop that, in web-call
 * mode, re-requests data every RefreshRate seconds and routes failures to warning dialogs whose
 * Retry restarts the flow. Activate hides every visible panel not marked DoNotHide, one after
 * another, before showing the requested one. Every animation goes through PlayAnim, which waits on
 * the panel's VirtualizedListItemController.ReadyForUpdate flag or a 4 second timeout.
 */
using System.Collections;
using UnityEngine;
using System;
using System.Collections.Generic;

public class MainMenuManager : Coroutiner {
    [System.Serializable]
    public enum HideAnimation {
        hide_up,
        hide_down,
        hide_left,
        hide_right,
        hide_alpha,
        hide_closer,
        hide_away
    }

    [System.Serializable]
    public enum ShowAnimation {
        show_up,
        show_down,
        show_left,
        show_right,
        show_alpha,
        show_closer,
        show_away
    }

    [System.Serializable]
    public class MenuObject {
        [System.Serializable]
        public enum MenuName {
            Login,
            VOD,
            Loading,
            Warning,
            Tutorial,
            Authenticate,
            NOTHING
        }

        public GameObject parent;
        public GameObject root;
        public MenuName name;
        public bool DoNotHide;

        [HideInInspector]
        public int hideHash;
        [HideInInspector]
        public int showHash;
        public HideAnimation hideAnimation;
        public ShowAnimation showAnimation;
    }

    public static event Action<MenuObject.MenuName> MainMenuActivated;

    /// <summary>
    /// Seconds between refresh requests, passed to WaitForSeconds.
    /// </summary>
    const float RefreshRate = 60f;

    Dictionary<ShowAnimation, int> showAnimHashMap = new Dictionary<ShowAnimation, int>();
    Dictionary<HideAnimation, int> hideAnimHashMap = new Dictionary<HideAnimation, int>();
    System.Random random = new System.Random();

    [SerializeField]
    MenuObject[] menuObjects;

    [SerializeField]
    Animator menuAnimatorTemplate = null;

    [SerializeField]
    MenuObject.MenuName startWith = MenuObject.MenuName.VOD;

    /// <summary>
    /// Checked only at the top of each loop pass, so StopRefresh ends the loop after the current 60
    /// second wait. RefreshDatabaseCoroutine sets it back to true when it starts.
    /// </summary>
    bool continueRefreshCoroutine;

    public static MainMenuManager Instance { get; private set; }
    AnimatorOverrideController overrideController;
    Coroutine refreshDatabaseCoroutine;

    /// <summary>
    /// Every enum value gets an entry, so the lookups in Awake always find a key.
    /// </summary>
    void PopulateHashMap() {
        showAnimHashMap = new Dictionary<ShowAnimation, int>();
        hideAnimHashMap = new Dictionary<HideAnimation, int>();
        foreach (ShowAnimation anim in Enum.GetValues(typeof(ShowAnimation))) {
            showAnimHashMap[anim] = Animator.StringToHash(anim.ToString());
        }

        foreach (HideAnimation anim in Enum.GetValues(typeof(HideAnimation))) {
            hideAnimHashMap[anim] = Animator.StringToHash(anim.ToString());
        }
    }

    public void StopRefresh() {
        continueRefreshCoroutine = false;
    }

    public void ContinueRefresh() {
        continueRefreshCoroutine = true;
    }

    void Awake() {
        Instance = this;
        overrideController = new AnimatorOverrideController();
        PopulateHashMap();
        // All panels start inactive, so the first Activate of any menu passes its inactive check.
        foreach (var item in menuObjects) {
            item.hideHash = hideAnimHashMap[item.hideAnimation];
            item.showHash = showAnimHashMap[item.showAnimation];
            item.root.SetActive(false);
        }
    }

    void Start() {
        // Runs only in the MainMenu scene. On mobile data outside local file mode, the warning's
        // Continue starts the refresh loop directly and skips the startWith menu.
        if (TaldeVikScenes.IsActiveScene("MainMenu")) {
            DarkenerEffect.TryDarkenerFade("camera", false, () => {
                if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork && !DataEventsManager.instance.IsLocalFileMode()) {
                    CarrierDataNetworkWarning();
                } else {
                    StartLoadingDatabase();
                }
            });
        }
    }

    /// <summary>
    /// The refresh loop starts only after the startWith menu has finished its show animation.
    /// Because the loop sets startWith to NOTHING, later retries go straight to the loop.
    /// </summary>
    private void StartLoadingDatabase() {
        if (startWith != MenuObject.MenuName.NOTHING) {
            Activate(startWith, () => {
                this.StartRefreshDatabaseCoroutine();
            });
        } else {
            this.StartRefreshDatabaseCoroutine();
        }
    }

    IEnumerator RefreshDatabaseCoroutine() {
        startWith = MenuObject.MenuName.NOTHING;
        // Outside web-call mode the VOD menu is activated once and the coroutine ends without
        // looping.
        if (DataEventsManager.instance.GetDataSourceMode() != DataEventsManager.DataSourceMode.webCalls) {
            Activate(MenuObject.MenuName.VOD);
        } else {
            continueRefreshCoroutine = true;
            while (continueRefreshCoroutine) {
                if (Application.internetReachability == NetworkReachability.NotReachable) {
                    NoWiFiErrorWarning();
                } else {
                    // The request completes asynchronously, so its callback may run during the
                    // wait below. Since Activate skips a menu that is already active, repeated
                    // successful refreshes do not replay the VOD animation.
                    WebRequestManager.Instance.RequestAndLoadMainMenuGames((successful, errorMessage)=> 
                    {
                        if (!successful) {
                            ConnectionErrorWarning();
                        } else {
                            int minDatabaseVersion = MainMenuDataManager.instance.mainMenuDatabase.minVersion;

                            // A database whose minVersion is above 3 blocks entry with an update
                            // dialog instead of opening VOD.
                            if (minDatabaseVersion > 3) {
                                ForceUpdateWarning();
                            } else if (AuthManager.Instance.RefreshVersion()) {
                                // The expiry message lasts 7 seconds and VOD opens after 8, so the
                                // menu appears once the message has gone.
                                AuthenticationDialog.Instance.ShowTimedMessage(string.Empty, "Your session has expired.\nPlease sign in again.", 7);
                                StartCoroutine(ActivateAfterWait(8, MenuObject.MenuName.VOD));
                            } else {
                                Activate(MenuObject.MenuName.VOD);
                            }
                        }
                    });
                }
                yield return new WaitForSeconds(RefreshRate);
                Resources.UnloadUnusedAssets();
            }
        }
    }

    public void StopRefreshDatabaseCoroutine() {
        StopCoroutine(refreshDatabaseCoroutine);
    }

    /// <summary>
    /// Stopping the previous coroutine keeps at most one refresh loop running when retries restart
    /// loading.
    /// </summary>
    public void StartRefreshDatabaseCoroutine() {
        if (refreshDatabaseCoroutine != null) {
            StopCoroutine(refreshDatabaseCoroutine);
        }
        refreshDatabaseCoroutine = StartCoroutine(RefreshDatabaseCoroutine());
    }

    IEnumerator ActivateAfterWait(int waitTime, MenuObject.MenuName menuName) {
        yield return new WaitForSeconds(waitTime);
        Activate(menuName);
    }

    void ConnectionErrorWarning() {
        WarningDialog.Instance.ShowErrorMessage(WarningDialog.Instance.GetLocalizedStrings().connectionError, () => {
            StartLoadingDatabase();
        }, "Retry");
    }

    void NoWiFiErrorWarning() {
        string noWiFiMessage = WarningDialog.Instance.GetLocalizedStrings().noWifiAvailable;
        WarningDialog.Instance.ShowErrorMessage(noWiFiMessage, () => {
            StartLoadingDatabase();
        }, "Retry");
    }

    void ForceUpdateWarning() {
        string forceUpdateMessage = WarningDialog.Instance.GetLocalizedStrings().updateNeeded;
        // With no action, Retry here does not restart loading.
        WarningDialog.Instance.ShowErrorMessage(forceUpdateMessage, null, "Retry");
    }

    void CarrierDataNetworkWarning() {
        string carrierNetworkMessage = WarningDialog.Instance.GetLocalizedStrings().carrierNetwork;
        WarningDialog.Instance.ShowErrorMessage(carrierNetworkMessage, () => {
            StartRefreshDatabaseCoroutine();
        }, "Continue");
    }


    /// <summary>
    /// Raises MainMenuActivated and starts a transition for each entry with this name that is
    /// inactive or forced with tryToReactivate. The event fires before any animation plays.
    /// </summary>
    public void Activate(MenuObject.MenuName name, Action callback = null, bool tryToReactivate = false) {
        for (int i = 0; i < menuObjects.Length; ++i) {
            if (menuObjects[i].name == name && (!menuObjects[i].root.activeInHierarchy || tryToReactivate)) {
                if (MainMenuActivated != null) {
                    MainMenuActivated(name);
                }
                StartCoroutine(ActivateCoroutine(name, callback));
            }
        }
    }

    public void Deactivate(MenuObject.MenuName name, Action callback = null) {
        StartCoroutine(DeactivateCoroutine(name, callback));
    }

    IEnumerator ActivateCoroutine(MenuObject.MenuName name, Action callback) {
        // The hide animations run to completion first, so the new panel never animates in
        // alongside a closing one.
        yield return StartCoroutine(DisableAll());
        
        for (int i = 0; i < menuObjects.Length; ++i) {
            if (menuObjects[i].name == name) {
                yield return StartCoroutine(PlayAnim(menuObjects[i].showHash, menuObjects[i], true));
                // The callback runs only when a menu with this name exists and its show animation
                // has finished.
                if (callback != null) callback();
                yield break;
            }
        }
        yield return null;
    }

    IEnumerator DeactivateCoroutine(MenuObject.MenuName name, Action callback) {
        for (int i = 0; i < menuObjects.Length; ++i) {
            if (menuObjects[i].name == name) {
                yield return StartCoroutine(PlayAnim(menuObjects[i].hideHash, menuObjects[i], false));
                if (callback != null) callback();
                yield break;
            }
        }
        yield return null;
    }

    /// <summary>
    /// Unlike Activate, this shows the panel without hiding the others and without raising
    /// MainMenuActivated.
    /// </summary>
    public void ShowMenu(MenuObject.MenuName name, bool tryToReactivate = false) {
        for (int i = 0; i < menuObjects.Length; ++i) {
            if (menuObjects[i].name == name && (!menuObjects[i].root.activeInHierarchy || tryToReactivate)) {
                StartCoroutine(ShowMenuCoroutine(name));
            }
        }
    }

    IEnumerator ShowMenuCoroutine(MenuObject.MenuName name) {
        for (int i = 0; i < menuObjects.Length; ++i) {
            if (menuObjects[i].name == name) {
                yield return StartCoroutine(PlayAnim(menuObjects[i].showHash, menuObjects[i], true));
                yield break;
            }
        }
        yield return null;
    }

    /// <summary>
    /// Hides run one at a time, each waiting for its own animation before the next starts.
    /// </summary>
    public IEnumerator DisableAll() {
        for (int i = 0; i < menuObjects.Length; ++i) {
            if (menuObjects[i].root.activeSelf && !menuObjects[i].DoNotHide) {
                yield return StartCoroutine(PlayAnim(menuObjects[i].hideHash, menuObjects[i], false));
            }
        }
        yield return null;
    }

    IEnumerator PlayAnim(int anim, MenuObject menuObject, bool setActive) {
        if (setActive) {
            // The root is enabled before the trigger so the show animation is visible; for a hide,
            // it is disabled only after the wait below.
            menuObject.root.SetActive(true);
        }

        Animator menuObjectAnimator = menuObject.parent.GetComponent<Animator>();
        // Every call gives the panel's Animator the template's controller before the trigger is
        // set.
        overrideController.runtimeAnimatorController = menuAnimatorTemplate.runtimeAnimatorController;
        menuObjectAnimator.runtimeAnimatorController = overrideController.runtimeAnimatorController;

        menuObjectAnimator.enabled = true;
        menuObjectAnimator.SetTrigger(anim);

        float startTime = Time.realtimeSinceStartup;
        // Waits until the panel's controller reports ReadyForUpdate, or until 4 seconds of real
        // time pass; realtimeSinceStartup ignores time scale.
        while(!menuObject.parent.GetComponent<VirtualizedListItemController>().ReadyForUpdate && (startTime + 4f) > Time.realtimeSinceStartup) {
            yield return null;
        }

        if (!setActive) {
            menuObject.root.SetActive(false);
        }

        // Clearing the flag makes the next PlayAnim on this panel wait again.
        menuObject.parent.GetComponent<VirtualizedListItemController>().ReadyForUpdate = false;
        yield return null;
    }

    /// <summary>
    /// Changes only the first entry with the name and returns false when there is none.
    /// </summary>
    public bool SetDoNotHide(MenuObject.MenuName menuName, bool state) {
        for (int i = 0; i < menuObjects.Length; ++i) {
            if (menuObjects[i].name == menuName) {
                menuObjects[i].DoNotHide = state;
                return true;
            }
        }
        return false;
    }
}

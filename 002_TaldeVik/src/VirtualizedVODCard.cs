/*
 * Fills a row of game cards from the main-menu database and runs download-then-enter for the card
 * a viewer picks. Start subscribes InitVirtualizedList to database updates and starts a queue
 * runner. Each update rebuilds the DataSourceItem array, queues predownloads for eligible games,
 * and initializes or refreshes the VirtualizedList. A card click checks authorization.
 * StartSelectedGame then locks every card's buttons, stops background preloading, downloads the
 * game's asset bundles with progress shown on the card, and hands off to EnterGame, which loads
 * game data and the main level. Progress passes through fields on DataSourceItem and this card's
 * currentDownloadProgress.
 */
using TaldeVik.Core;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SolveTor;
using LorraRex;

public class VirtualizedVODCard : Coroutiner
{
    private const string ASSET_BUNDLE_ERROR_STRING = "Sorry we're unable to complete the download. Please try again later.";
    private const string FootballName = "Football";
    private const string SoccerName = "Soccer";

    [SerializeField]
    private VirtualizedList virtualizedList;
    [SerializeField]
    private bool onlySpecialGames;
    [SerializeField]
    private bool activateTutorialOnDownloading;
    [SerializeField]
    private float lerpSpeed = 0.1f;
    [SerializeField]
    private bool centerListItems;
    [SerializeField]
    private bool predownloadLiveGamesOnly = true;

    private float startTimeInMainMenu;

    [SerializeField]
    private ListItem[] listItems;

    private DataSourceItem[] dataSourceItems;
    private bool isInitialized;
    /// <summary>
    /// Overall progress in bundle units, meaning the bundle index plus that bundle's 0–1 progress;
    /// DownloadAssetBundles writes it and StartSelectedGame reads it while waiting.
    /// </summary>
    private float currentDownloadProgress;
    /// <summary>
    /// Static, so every card in the scene shares it; clearing it ends each card's predownload loop
    /// after its current item.
    /// </summary>
    private static bool continuePreloading = true;
    /// <summary>
    /// Holds coroutines that are built but not yet started; the runner executes them one at a time.
    /// </summary>
    Queue<IEnumerator> predownloadQueue = new Queue<IEnumerator>();

    /// <summary>
    /// Pushes the data source's progress into every list item currently bound to it; items showing
    /// other games are untouched.
    /// </summary>
    private void UpdateDownloadProgress(DataSourceItem dataSource)
    {
        foreach (ListItem listItem in listItems)
        {
            if (listItem.dataSource == dataSource)
            {
                listItem.Update();
            }
        }
    }

    /// <summary>
    /// StartSelectedGame gathers these cards with FindObjectsOfType, so cards in other lists are
    /// locked and unlocked together with this one.
    /// </summary>
    private static void SetLockAllVRButtons(bool locked, VirtualizedVODCard[] virtualizedVODCards)
    {
        foreach (VirtualizedVODCard vodCard in virtualizedVODCards)
        {
            vodCard.SetLockVRButtons(locked);
        }
    }

    private void SetLockVRButtons(bool locked)
    {
        foreach (ListItem listItem in listItems)
        {
            listItem.playButton.SetIsLocked(locked);

            // While locked, clicks get a no-op handler, and clearing isDownloading makes any
            // DownloadAssetBundles loop for this source stop at its next check.
            if (locked)
            {
                listItem.playButton.Init(() => { return; });
                listItem.downloadIsRunning = true;
                listItem.dataSource.isDownloading = false;
            }
            else
            {
                // Clearing isInitialized makes the next database update go through
                // virtualizedList.Init rather than RefreshDataSource.
                isInitialized = false;
                listItem.dataSource.loading = 0;
                listItem.downloadIsRunning = false;
            }
        }
    }

    void Start()
    {
        startTimeInMainMenu = Time.realtimeSinceStartup;


        foreach (ListItem listItem in listItems)
        {
            listItem.downloadIsRunning = false;
            // Positions are captured once, before any centering, so CenterListItems always offsets
            // from the layout's own positions and not from an already shifted one.
            listItem.originalPositionX = listItem.parent.localPosition.x;
        }

        // InitVirtualizedList runs for each published update of mainMenuGames, so the code it
        // reaches has to cope with repeat calls.
        MainMenuDataManager.instance.Subscribe("mainMenuGames", InitVirtualizedList);

        StartCoroutine(PredownloadFromQueueCoroutine());
    }

    private void OnDestroy()
    {
        MainMenuDataManager.instance.Unsubscribe("mainMenuGames", InitVirtualizedList);
    }

    public void InitVirtualizedList(Database genericDatabase)
    {
        MainMenuDatabase database = (MainMenuDatabase)genericDatabase;

        // A missing or empty database leaves the current list as it is.
        if (database == null || database.mainMenuGames.Count <= 0)
        {
            return;
        }

        List<MainMenuGame> games = database.mainMenuGames.
         GetAllElements().
         ToList();

        // A card shows either only special games or only the others, so two cards with opposite
        // settings split the full list between them.
        if (onlySpecialGames)
        {
            games = games.FindAll(game => game.mainMenuGameCard.isSpecial);
        }
        else
        {
            games = games.FindAll(game => !game.mainMenuGameCard.isSpecial);
        }

        dataSourceItems = new DataSourceItem[games.Count];
        for (int i = 0; i < dataSourceItems.Length; i++)
        {
            dataSourceItems[i] = new DataSourceItem();
        }

        for (int i = 0; i < games.Count; i++)
        {
            DataSourceItem dataSourceItem = dataSourceItems[i];
            MainMenuGame game = games[i];

            dataSourceItem.mainMenuGameCard = game.mainMenuGameCard;

            // startsAt is parsed and converted to local time; the time is shown in lower case with
            // an am/pm marker, and the date as an upper-case abbreviated month and day.
            DateTime gameDate = DateTime.Parse(game.mainMenuGameCard.startsAt).ToLocalTime();

            dataSourceItem.time = gameDate.ToString("h:mmtt").ToLower();
            dataSourceItem.date = gameDate.Date.ToString("MMM d").ToUpper();

            dataSourceItem.isLive = game.isLive;
            dataSourceItem.isActive = game.isActive;
            dataSourceItem.requestAuth = game.requestAuth;
            dataSourceItem.imageURL = PathUtils.GetContentUriFromPath(game.mainMenuGameCard.imageURL);

            // The closure captures this game and item, so each card click checks auth for its own
            // game.
            dataSourceItem.clickAction = ClickAction(game, dataSourceItem);

            // Only active, non-special games are queued for predownload; with
            // predownloadLiveGamesOnly set, only the live ones among them.
            if (game.isActive && !game.mainMenuGameCard.isSpecial)
            {
                if (!predownloadLiveGamesOnly || game.isLive)
                {
                    predownloadQueue.Enqueue(PredownloadGameContent(game, dataSourceItem));
                }
            }
        }

        if (centerListItems)
        {
            CenterListItems();
        }

        // The first data load initializes the list with its item slots; later loads only swap the
        // data.
        if (!isInitialized)
        {
            virtualizedList.Init(listItems, dataSourceItems);
            isInitialized = true;
        }
        else
        {
            virtualizedList.RefreshDataSource(dataSourceItems);
        }
    }

    private IEnumerator PredownloadFromQueueCoroutine()
    {
        continuePreloading = true;
        while (continuePreloading)
        {
            // When nothing is queued, MainMenuManager is told to continue refreshing and the loop
            // sleeps five seconds; otherwise it runs the next predownload to completion before
            // taking another.
            if (predownloadQueue.Count == 0)
            {
                MainMenuManager.Instance.ContinueRefresh();
                yield return new WaitForSeconds(5);
            }
            else
            {
                yield return StartCoroutine(predownloadQueue.Dequeue());
            }
        }
    }

    Action ClickAction(MainMenuGame database, DataSourceItem dataSource)
    {
        return () => { VerifyAuthBeforeStartGame(database, dataSource); };
    }

    private void VerifyAuthBeforeStartGame(MainMenuGame database, DataSourceItem dataSource)
    {
        // An uninitialized auth manager gives a connection error whose Retry reopens the VOD menu.
        // An authorized user with a usable token starts the game. An unauthorized user starts it
        // only when the game does not request auth, and is otherwise sent to sign in.
        if (AuthManager.Instance.AuthInitialised())
        {
            if (AuthManager.Instance.IsAuthorized())
            {
                string authToken = AuthManager.Instance.GetAuthToken();

                // This sentinel from AuthManager means no stored session token, so auth is reset
                // and the user is asked to sign in again.
                if (authToken == "Token Not Found")
                {
                    AuthManager.Instance.ResetAuth();
                    InitiateAuth("Your session has expired.\nPlease sign in again.");
                }
                else
                {
                    WebRequestManager.Instance.SetToken(authToken);
                    StartCoroutine(StartSelectedGame(database, dataSource));
                }
            }
            else if (!database.requestAuth)
            {
                StartCoroutine(StartSelectedGame(database, dataSource));
            }
            else
            {
                InitiateAuth();
            }
        }
        else
        {
            WarningDialog.Instance.ShowErrorMessage(WarningDialog.Instance.GetLocalizedStrings().connectionError, () =>
            {
                MainMenuManager.Instance.Activate(MainMenuManager.MenuObject.MenuName.VOD);
            }, "Retry");
        }
    }

    private void InitiateAuth(string messageToShow = "Please sign in with your TV provider credentials.")
    {
        AuthManager.Instance.SignInPopup(messageToShow);
        // Subscribed after the popup opens; the handler unsubscribes itself, so it runs once per
        // sign-in attempt.
        AuthManager.OnAuthComplete += HandleOnAuthComplete;
    }

    private void HandleOnAuthComplete(bool authStatus)
    {
        AuthManager.OnAuthComplete -= HandleOnAuthComplete;
        // Either way the VOD menu is reopened and database refresh restarts once it is active;
        // only a successful sign-in refreshes this card's data.
        MainMenuManager.Instance.Activate(MainMenuManager.MenuObject.MenuName.VOD, () =>
        {
            MainMenuManager.Instance.StartRefreshDatabaseCoroutine();
        });
        if (authStatus)
        {
            virtualizedList.RefreshDataSource(dataSourceItems);
        }
        else
        {
            Debug.Log("Auth failed");
        }
    }

    private IEnumerator PredownloadGameContent(MainMenuGame game, DataSourceItem dataSource)
    {
        yield return null;
    }

    /// <summary>
    /// Downloads the game's bundles in turn by stepping the manager's coroutine by hand. Stepping
    /// by hand lets the loop stop early when isDownloading is cleared elsewhere, for example by
    /// SetLockVRButtons.
    /// </summary>
    private IEnumerator DownloadAssetBundles(MainMenuGame game, DataSourceItem dataSource, bool updateUI, Action errorCallback = null)
    {
        int index = 0;

        foreach (AssetBundleMetadata.AssetBundle assetBundle in game.asset_bundles)
        {
            IEnumerator downloadAssetBundle = AssetBundleManager.DownloadAssetBundleCoroutine(new AssetBundleMetadata()
            {
                asset_bundle = assetBundle
            });
            dataSource.isDownloading = true;

            while (dataSource.isDownloading && downloadAssetBundle.MoveNext())
            {
                // With three bundles, halfway through the second gives (1 + 0.5) / 3 = 0.5 as the
                // target. loading then moves lerpSpeed of the remaining distance each frame, so at
                // 0.1 it goes from 0 to 0.05 on the first frame.
                currentDownloadProgress = AssetBundleManager.GetProgress(assetBundle) + index;

                // Once progress reaches the full bundle count the smoothing stops; CompleteLoader
                // animates the last part up to 100%.
                if (currentDownloadProgress < game.asset_bundles.Length)
                {
                    dataSource.loading = Mathf.Lerp(dataSource.loading, currentDownloadProgress / game.asset_bundles.Length, lerpSpeed);
                    dataSource.percent = dataSource.loading * 100f;

                    if (updateUI)
                    {
                        UpdateDownloadProgress(dataSource);
                    }
                }

                // A failed bundle fires errorCallback once, and the download stops.
                if (AssetBundleManager.GetIsError(assetBundle) && errorCallback != null)
                {
                    errorCallback();
                    dataSource.isDownloading = false;
                    yield break;
                }

                yield return null;
            }

            // Cleared after each bundle and set again before the next one starts.
            dataSource.isDownloading = false;
        index++;
        }
    }

    private IEnumerator StartSelectedGame(MainMenuGame game, DataSourceItem dataSource)
    {
        // Time since this card started, reported with the card-selected analytics event.
        float timeSpent = Time.realtimeSinceStartup - startTimeInMainMenu;
        DeviceAnalytics.Instance.LogEvent_MainMenuCardSelected(game.id, timeSpent);
        // Every card in the scene is locked, not just this one, so no second game can be chosen
        // during the download.
        var virtualizedVODCards = FindObjectsOfType<VirtualizedVODCard>();


        SetLockAllVRButtons(true, virtualizedVODCards);
        MainMenuManager.Instance.StopRefresh();

        DeviceAnalytics.Instance.LogEvent_GameEntered(game.id);

        if (activateTutorialOnDownloading)
        {
            MainMenuManager.Instance.ShowMenu(MainMenuManager.MenuObject.MenuName.Tutorial, false);
        }

        // While this item is marked as downloading, its bar advances each frame toward
        // currentDownloadProgress.
        while (dataSource.isDownloading)
        {
            if (currentDownloadProgress < game.asset_bundles.Length)
            {
                dataSource.loading = Mathf.Lerp(dataSource.loading, currentDownloadProgress / game.asset_bundles.Length, lerpSpeed);
                dataSource.percent = dataSource.loading * 100f;
                UpdateDownloadProgress(dataSource);
            }
            yield return null;
        }

        // Clearing the shared flag ends every card's predownload loop, so background downloads
        // stop being started alongside this one.
        InteruptOtherDownloads();

        bool downloadFailed = false;
        Action errorCallback = () =>
        {
            downloadFailed = true;
            WarningDialog.Instance.ShowErrorMessage(ASSET_BUNDLE_ERROR_STRING, () =>
            {
                MainMenuManager.Instance.Activate(MainMenuManager.MenuObject.MenuName.VOD, () =>
                {
                    MainMenuManager.Instance.StartRefreshDatabaseCoroutine();
                    SetLockAllVRButtons(false, virtualizedVODCards);
                });
            }, "Retry");
        };

        // Downloads the bundles again with UI updates; on error the game is not entered, and the
        // dialog's retry unlocks the buttons and restarts refresh.
        yield return StartCoroutine(DownloadAssetBundles(game, dataSource, true, errorCallback));
        if (downloadFailed)
        {
            yield break;
        }

        //loaded assets, transition to game

        StartCoroutine(CompleteLoader(dataSource));

        // The loader animation and the entry sequence run side by side; the animation lasts about
        // half a second, well within EnterGame's three-second wait.
        StartCoroutine(EnterGame(game, dataSource, virtualizedVODCards));
    }

    private IEnumerator CompleteLoader(DataSourceItem dataSource)
    {
        foreach (ListItem listItem in listItems)
        {
            if (listItem.dataSource == dataSource)
            {
                int percent = Mathf.CeilToInt(listItem.loader.fillAmount * 100);

                // A full bar exits at once, which also keeps the interval below from dividing by
                // zero.
                if (percent == 100)
                    break;

                // Starting from 80%, the interval is 0.5 / 20 = 0.025 s, and 21 steps run (80
                // through 100), about 0.53 s in total.
                float interval = 0.5f / (100 - percent);
                for (int i = percent; i <= 100; i++)
                {
                    listItem.descriptionLine2.text = string.Format("{0}%", i);
                    listItem.loader.fillAmount = i / 100f;
                    yield return new WaitForSeconds(interval);

                }

            }

        }
    }

    private IEnumerator EnterGame(MainMenuGame game, DataSourceItem dataSource, VirtualizedVODCard[] virtualizedVODCards)
    {
        yield return new WaitForSeconds(3.0f);

        MainMenuManager.Instance.Activate(MainMenuManager.MenuObject.MenuName.Loading, () =>
        {
            // Read into locals that the nested callbacks pass to LoadMainLevel.
            var sport = game.sport;
            var isLive = game.isLive;
            DataEventsManager.instance.LoadGameData(game, (bool gameDatabaseLoaded) =>
            {
                // On success the loading menu closes, the camera fades to black, and the main
                // level for this game loads only when the fade completes. On failure the cards are
                // unlocked, the data load is aborted, and a connection error offers a Retry back
                // to the VOD menu.
                if (gameDatabaseLoaded)
                {
                    MainMenuManager.Instance.Deactivate(MainMenuManager.MenuObject.MenuName.Loading, () =>
                    {
                        System.Action fadeToBlackCompleteCallback = () =>
                        {
                            NetworkedSceneManager.instance.LoadMainLevel(game.id, sport, isLive);
                        };

                        DarkenerEffect.TryDarkenerFade("camera", true, fadeToBlackCompleteCallback);

                    });
                }
                else
                {
                    SetLockAllVRButtons(false, virtualizedVODCards);
                    DataEventsManager.instance.Abort();
                    WarningDialog.Instance.ShowErrorMessage(WarningDialog.Instance.GetLocalizedStrings().connectionError, () =>
                    {
                        MainMenuManager.Instance.Activate(MainMenuManager.MenuObject.MenuName.VOD, () =>
                        {
                            MainMenuManager.Instance.StartRefreshDatabaseCoroutine();
                        });
                    }, "Retry");
                }
            });
        }, true);
    }

    private void InteruptOtherDownloads()
    {
        continuePreloading = false;
    }


    /// <summary>
    /// Finds the span of the slots' original x positions. When there are fewer games than slots,
    /// every slot moves right by span divided by slot count; with slots at 0, 100, 200 and 300 that
    /// is 300 / 4 = 75. Otherwise every slot goes back to its original x.
    /// </summary>
    private void CenterListItems()
    {
        // finding the active list length
        float leftPosition = float.MaxValue;
        float rightPosition = float.MinValue;

        foreach (ListItem listItem in listItems)
        {
            leftPosition = Mathf.Min(leftPosition, listItem.originalPositionX);
            rightPosition = Mathf.Max(rightPosition, listItem.originalPositionX);
        }

        if (dataSourceItems.Length < listItems.Length)
        {
            foreach (ListItem listItem in listItems)
            {
                float newPositionX = listItem.originalPositionX + ((rightPosition - leftPosition) / listItems.Length);
                float positionY = listItem.parent.localPosition.y;
                float positionZ = listItem.parent.localPosition.z;

                listItem.parent.localPosition = new Vector3(newPositionX, positionY, positionZ);
            }
        }
        else
        {
            foreach (ListItem listItem in listItems)
            {
                Vector3 position = listItem.parent.localPosition;
                listItem.parent.localPosition = new Vector3(listItem.originalPositionX, position.y, position.z);
            }
        }
    }

    /// <summary>
    /// One visual card slot that VirtualizedList binds to a DataSourceItem; dataSource,
    /// downloadIsRunning and originalPositionX are runtime state hidden from the Inspector.
    /// </summary>
    [Serializable]
    private class ListItem : VirtualizedList.IListItem
    {
        private const string DOWNLOADING_STRING = "Downloading";

        public RectTransform parent;
        public GameObject root;
        public LiveTagController liveTag;
        public GameObject authKey;

        [Header("Buttons")]
        public VRButton playButton;
        public Image playUpImage;
        public Image playDownImage;
        public Image progressBarImage;

        [Header("Image Elements")]
        public URLImage urlImageDown;
        public URLImage urlImageUp;
        public URLImage gradientUrlImage;
        public RawImage gradientShape;
        public Shader gradientShader;

        [Header("Loader for Asset Bundles")]
        public Image loader;

        [Header("Text Elements")]
        public Text leagueName;
        public Text TeamLineOne;
        public Text TeamLineTwo;
        public Text timeZone;
        public Text descriptionLine1;
        public Text descriptionLine2;

        [Header("Sport Specific")]
        public Image sportLogoImage;
        public Text sportText;
        public Sprite soccerLogoSprite;
        public Sprite collegeFootballLogoSprite;
        public Image teamLinkImage;
        public Sprite atSprite;
        public Sprite vsSprite;

        [HideInInspector]
        public DataSourceItem dataSource;
        [HideInInspector]
        public bool downloadIsRunning;

        [HideInInspector]
        public float originalPositionX;

        public override GameObject GetRootObject()
        {
            return root;
        }

        /// <summary>
        /// Called by UpdateDownloadProgress. Only while downloading does it show the fill, a
        /// full-opacity Downloading label and the rounded-up percent, so 12.1 shows as 13%.
        /// </summary>
        public void Update()
        {
            if (dataSource.isDownloading)
            {
                loader.fillAmount = dataSource.loading;
                var color = descriptionLine1.color;
                color.a = 1;
                descriptionLine1.color = color;
                descriptionLine1.gameObject.SetActive(true);
                descriptionLine1.text = DOWNLOADING_STRING;
                descriptionLine2.gameObject.SetActive(true);
                descriptionLine2.text = string.Format("{0}%", Mathf.CeilToInt(dataSource.percent));
            }
        }

        public override void PreScrollAnim()
        {
        }

        public override void PostScrollAnim()
        {
        }
    }

    /// <summary>
    /// Per-game data shared by the list and the download code: loading is the 0–1 bar fill, percent
    /// is loading times 100, and isDownloading is the flag that DownloadAssetBundles and
    /// SetLockVRButtons use to start and stop work.
    /// </summary>
    [Serializable]
    public class DataSourceItem : VirtualizedList.IDataSourceItem
    {
        private const string COMING_SOON_STRING = "COMING SOON";
        private const string PLAYED_ON_STRING = "PLAYED ON";

        public SolveTor.MainMenuGameCard mainMenuGameCard;
        public string imageURL;

        public float loading;
        public bool isDownloading;
        public float percent;

        public string time;
        public string date;

        public bool isLive;
        public bool isActive;
        public bool requestAuth;

        public Action clickAction;

        public override void Activate(VirtualizedList.IListItem listItemBase)
        {
        }

        private void SetStateSpecificInformation(VirtualizedList.IListItem listItemBase)
        {
            ListItem listItem = (ListItem)listItemBase;

            if (isLive && isActive)
            {
                listItem.descriptionLine1.text = date;
                listItem.descriptionLine2.text = time;
            }
            else if (isLive && !isActive)
            {
                listItem.descriptionLine1.text = date;
                listItem.descriptionLine2.text = time;
            }
            else if (!isLive && isActive)
            {
                listItem.descriptionLine1.text = PLAYED_ON_STRING;
                var color = listItem.descriptionLine1.color;
                color.a = 0.6f;
                listItem.descriptionLine1.color = color;
                listItem.descriptionLine2.text = date;
            }
            else if (!isLive && !isActive)
            {
                listItem.descriptionLine1.text = COMING_SOON_STRING;
                listItem.descriptionLine2.text = date;
            }
        }
    }
}

/*
 * Turns each main-menu database update into game cards and drives the path from a card click into
 * the game scene. InitVirtualizedList filters special or regular games, builds a fresh
 * DataSourceItem per game, queues background predownloads for live games and hands the items to
 * the child card views or a single card view. A click checks network reachability and TV-provider
 * auth, then StartSelectedGame waits for any running predownload, halts further preloading,
 * downloads every asset bundle with visible progress, and EnterGame loads game data and the main
 * level through the Loading menu. The static flags and events let other objects see when the app
 * is entering a game.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuViewController : Coroutiner
{
    private const string FootballName = "Football";
    private const string SoccerName = "Soccer";
    private const string ASSET_BUNDLE_ERROR_STRING = "Sorry we're unable to complete the download. Please try again later.";

    public static event Action EnteringGame;
    public static event Action FinalizedEnteringGame;

    /// <summary>
    /// Set true when a selected game starts loading and cleared in EnterGame right after the
    /// Loading menu is requested.
    /// </summary>
    public static bool IsEnteringGame { get; private set; }

    /// <summary>
    /// Static, so InteruptOtherDownloads from any instance stops the preload loop of every instance
    /// after its current download.
    /// </summary>
    private static bool continuePreloading = true;

    [SerializeField]
    private bool _showArchivedGames;
    [SerializeField]
    private bool _showComingSoonGames;
    [SerializeField]
    private bool _showLiveGames;
    [SerializeField]
    private TaldeVik.CreateRectTransGrid _viewContainer;
    [SerializeField]
    private RectTransform _cardView;
    [SerializeField]
    private bool onlySpecialGames;
    [SerializeField]
    private float lerpSpeed = 0.1f;
    [SerializeField]
    private bool predownloadLiveGamesOnly = true;
    [SerializeField]
    private bool activateTutorialOnDownloading;

    private bool isInitialized;
    /// <summary>
    /// Filtered game count from the previous refresh; HandleGrid re-enables the layout only when
    /// this changes.
    /// </summary>
    private int itemsFoundLastRefresh;
    private TaldeVik.Customization.IReceiver<DataSourceItem>[] _views;

    private Queue<IEnumerator> predownloadQueue = new Queue<IEnumerator>();

    private float startTimeInMainMenu;

    private DataSourceItem[] dataSourceItems;

    /// <summary>
    /// Combined progress of the running download, as finished bundles plus the current bundle's
    /// fraction; written per frame by DownloadAssetBundles and read by StartSelectedGame's wait
    /// loop.
    /// </summary>
    private float currentDownloadProgress;

    private void Start()
    {
        // Baseline for the time-in-menu value logged when a card is selected.
        startTimeInMainMenu = Time.realtimeSinceStartup;

        MainMenuDataManager.instance.Subscribe(
            "mainMenuGames",
            InitVirtualizedList
        );

        StartCoroutine(PredownloadFromQueueCoroutine());
    }

    private void OnDestroy()
    {
        MainMenuDataManager.instance.Unsubscribe(
            "mainMenuGames",
            InitVirtualizedList
        );
    }

    public void InitVirtualizedList(SolveTor.Database genericDatabase)
    {
        // A null database passes through as null and returns below; an object of another Database
        // type makes the cast throw.
        SolveTor.MainMenuDatabase mainMenuDatabase = (SolveTor.MainMenuDatabase)genericDatabase;

        // An empty update returns early, so the cards from the previous refresh stay on screen.
        if (mainMenuDatabase == null || mainMenuDatabase.mainMenuGames.Count <= 0)
        {
            return;
        }

        List<SolveTor.MainMenuGame> games = mainMenuDatabase.mainMenuGames.GetAllElements().ToList();

        if (onlySpecialGames)
        {
            games = games.FindAll(game => (game.mainMenuGameCard.isSpecial));
        }
        else
        {
            games = games.FindAll(game => !(game.mainMenuGameCard.isSpecial));
        }

        // New items are built on every refresh; a predownload already running keeps updating
        // the item it was given.
        predownloadQueue.Clear();
        dataSourceItems = new DataSourceItem[games.Count];
        for (int i = 0; i < dataSourceItems.Length; i++)
        {
            dataSourceItems[i] = new DataSourceItem();
        }

        List<DataSourceItem> outputDataSources = new List<DataSourceItem>();

        for (int i = 0; i < games.Count; i++)
        {
            DataSourceItem dataSource = dataSourceItems[i];
            SolveTor.MainMenuGame game = games[i];

            dataSource.mainMenuGameCard = game.mainMenuGameCard;

            // startsAt is parsed then converted to local time, so e.g. 7:30 PM local becomes time
            // "7:30pm" and date "MARCH 3" (upper-cased month and day).
            DateTime start = DateTime.Parse(game.mainMenuGameCard.startsAt).ToLocalTime();

            dataSource.time = start.ToString("h:mmtt").ToLower();
            dataSource.date = start.Date.ToString("MMMMMMMM d").ToUpper();
            dataSource.isLive = game.isLive;
            dataSource.isActive = game.isActive;
            dataSource.dateTime = start;
            dataSource.requestAuth = game.requestAuth;
            dataSource.imageURL = PathUtils.GetContentUriFromPath(game.mainMenuGameCard.imageURL);
            // Each item's click handler closes over its own game and item, so cards stay
            // independent.
            dataSource.clickAction = ClickAction(game, dataSource);

            // Queues a predownload only for active, non-special, live games, and only when
            // predownloadLiveGamesOnly is set; with the flag off nothing is queued.
            if (game.isActive && !game.mainMenuGameCard.isSpecial && predownloadLiveGamesOnly)
            {
                if (game.isLive)
                {
                    predownloadQueue.Enqueue(PredownloadGameContent(game, dataSource));
                }
            }

            // An item is shown if its state matches an enabled category; in special-only mode
            // every special game is shown regardless of state.
            if ((_showArchivedGames && dataSource.IsArchived) ||
                (_showComingSoonGames && dataSource.IsComingSoon) ||
                (_showLiveGames && dataSource.isLive) ||
                onlySpecialGames)
            {
                outputDataSources.Add(dataSource);
            }
        }

        if (!isInitialized && _viewContainer != null)
        {
            // Sizes the grid only on the first refresh, passing the shown count minus one (zero
            // shown cards passes -1).
            _viewContainer.Init(_cardView, outputDataSources.Count - 1);
        }

        if (_viewContainer != null)
        {
            if (_views == null)
            {
                // Views are looked up once and reused; extra items beyond the view count are
                // dropped, and views beyond the item count keep their previous data.
                _views = gameObject.GetComponentsInChildren<TaldeVik.Customization.IReceiver<DataSourceItem>>();
            }
            for (int i = 0; i < outputDataSources.Count; i++)
            {
                if (i < _views.Length)
                {
                    _views[i].Receive(outputDataSources[i]);
                }
            }
        }
        else if (_cardView != null)
        {
            // Without a grid, only the first shown item reaches the single card view.
            TaldeVik.Customization.IReceiver<DataSourceItem> haloCarouselView = _cardView.GetComponent<TaldeVik.Customization.IReceiver<DataSourceItem>>();

            if (haloCarouselView != null && outputDataSources.Count > 0)
            {
                haloCarouselView.Receive(outputDataSources[0]);
            }
        }

        if (_viewContainer != null)
        {
            // Receives the filtered game count, not the shown count.
            HandleGrid(games.Count);
        }

        isInitialized = true;
    }

    private void HandleGrid(int itemsFoundThisRefresh)
    {
        // On the first refresh isInitialized is still false, so the grid keeps its authored state;
        // later a changed count re-enables it to rebuild the layout.
        if (itemsFoundThisRefresh != itemsFoundLastRefresh)
        {
            if (isInitialized)
            {
                EnableGrid();
            }
        }
        itemsFoundLastRefresh = itemsFoundThisRefresh;
        // Runs after every refresh: the layout group is switched off one second later, so it
        // recalculates only within that window.
        StartCoroutine(DisableGrid());
    }

    private void EnableGrid()
    {
        UnityEngine.UI.GridLayoutGroup grid = _viewContainer.GetComponent<UnityEngine.UI.GridLayoutGroup>();
        if (grid != null)
        {
            grid.enabled = true;
        }
    }

    private IEnumerator DisableGrid()
    {
        yield return new WaitForSeconds(1f);
        if (_viewContainer != null)
        {
            UnityEngine.UI.GridLayoutGroup grid = _viewContainer.GetComponent<UnityEngine.UI.GridLayoutGroup>();
            if (grid != null)
            {
                grid.enabled = false;
            }
        }
    }

    private IEnumerator PredownloadFromQueueCoroutine()
    {
        continuePreloading = true;

        // Runs queued predownloads one at a time, each to completion; when the queue is empty it
        // resumes the menu refresh and polls again every 5 seconds. Clearing continuePreloading
        // ends the loop only after the current download.
        while (continuePreloading)
        {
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

    private Action ClickAction(SolveTor.MainMenuGame database, DataSourceItem dataSource)
    {
        return () =>
        {
            // Refresh is stopped before any checks; only the retry paths shown here restart it.
            MainMenuManager.Instance.StopRefreshDatabaseCoroutine();

            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                // Offline: shows the download error, and Retry reopens the VOD menu and then
                // restarts the database refresh.
                WarningDialog.Instance.ShowErrorMessage(ASSET_BUNDLE_ERROR_STRING,
                    () =>
                    {
                        MainMenuManager.Instance.Activate(MainMenuManager.MenuObject.MenuName.VOD,
                            () =>
                            {
                                MainMenuManager.Instance.StartRefreshDatabaseCoroutine();
                            });
                    },
                    "Retry");
            }
            else
            {
                VerifyAuthBeforeStartGame(database, dataSource);
            }
        };
    }

    private void VerifyAuthBeforeStartGame(SolveTor.MainMenuGame database, DataSourceItem dataSource)
    {
        // Decision order: auth system not ready gives a connection error; authorized with a real
        // token starts the game; authorized but holding the "Token Not Found" sentinel asks for
        // sign-in again; unauthorized starts only if the game needs no auth, otherwise asks for
        // sign-in.
        if (AuthManager.Instance.AuthInitialised())
        {
            if (AuthManager.Instance.IsAuthorized())
            {
                string auth_token = AuthManager.Instance.GetAuthToken();
                if (auth_token == "Token Not Found")
                {
                    InitiateAuth();
                }
                else
                {
                    // The token is handed to the web request layer before any download so that
                    // game requests are sent with it.
                    WebRequestManager.Instance.SetToken(auth_token);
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
            WarningDialog.Instance.ShowErrorMessage(WarningDialog.Instance.GetLocalizedStrings().connectionError,
                () =>
                {
                    MainMenuManager.Instance.Activate(MainMenuManager.MenuObject.MenuName.VOD,
                        () =>
                        {
                            MainMenuManager.Instance.StartRefreshDatabaseCoroutine();
                        },
                        true);
                },
                "Retry");
        }
    }

    private void InitiateAuth()
    {
        AuthManager.Instance.SignInPopup("Please sign in with your TV provider credentials.");
        // Subscribed per sign-in attempt; HandleOnAuthComplete removes itself on its first call.
        AuthManager.OnAuthComplete += HandleOnAuthComplete;
    }

    private void HandleOnAuthComplete(bool authStatus)
    {
        AuthManager.OnAuthComplete -= HandleOnAuthComplete;

        // Success or failure both return to the VOD menu; the game is not started, so the user
        // must select the card again.
        MainMenuManager.Instance.Activate(MainMenuManager.MenuObject.MenuName.VOD,
            () =>
            {
                MainMenuManager.Instance.StartRefreshDatabaseCoroutine();
            });

        if (!authStatus)
        {
            Debug.Log("Auth failed");
        }
    }

    private IEnumerator PredownloadGameContent(SolveTor.MainMenuGame game, DataSourceItem dataSource)
    {
        // Marks the item as preloaded and stops the menu refresh while downloading in the
        // background without an error callback.
        dataSource.preloadedGame = true;
        MainMenuManager.Instance.StopRefresh();
        yield return StartCoroutine(
            DownloadAssetBundles(game, dataSource, false)
        );
    }

    private IEnumerator DownloadAssetBundles(SolveTor.MainMenuGame game, DataSourceItem dataSource, bool updateUI, Action errorCallback = null)
    {
        int index = 0;
        foreach (SolveTor.AssetBundleMetadata.AssetBundle asset_bundle in game.asset_bundles)
        {
            SolveTor.AssetBundleMetadata bundleMetadata = new SolveTor.AssetBundleMetadata();
            bundleMetadata.asset_bundle = asset_bundle;

            IEnumerator downloadAssetBundle = AssetBundleManager.DownloadAssetBundleCoroutine(bundleMetadata);
            dataSource.isDownloading = true;
            // Steps the bundle enumerator by hand, one MoveNext per frame, so progress can be
            // sampled between steps; another caller setting isDownloading false ends the loop
            // early.
            while (dataSource.isDownloading && downloadAssetBundle.MoveNext())
            {
                // Finished bundles plus the current bundle's fraction: with 3 bundles and the
                // second at 0.5, progress is 1.5 and the target fraction is 1.5 / 3 = 0.5.
                currentDownloadProgress = AssetBundleManager.GetProgress(asset_bundle) + index;
                if (currentDownloadProgress < game.asset_bundles.Length)
                {
                    // Eases toward the target instead of jumping; at lerpSpeed 0.1, loading 0.4
                    // heading to 0.5 becomes 0.41 this frame.
                    dataSource.loading = Mathf.Lerp(dataSource.loading, (currentDownloadProgress / game.asset_bundles.Length), lerpSpeed);
                    dataSource.percent = dataSource.loading * 100;
                    dataSource.RaiseAssetBundleLoadingEvent();
                }

                // A failed bundle fires errorCallback once, and the download stops.
                if (AssetBundleManager.GetIsError(asset_bundle) && errorCallback != null)
                {
                    errorCallback();
                    dataSource.isDownloading = false;
                    yield break;
                }
                yield return null;
            }
            index++;
        }
        // Cleared after every bundle has been stepped through (or on a reported error), which
        // also releases StartSelectedGame's wait loop.
        dataSource.isDownloading = false;
    }

    private IEnumerator StartSelectedGame(SolveTor.MainMenuGame game, DataSourceItem dataSource)
    {
        IsEnteringGame = true;
        // Listeners hear EnteringGame before any download or menu change.
        if (EnteringGame != null) EnteringGame();

        float timeSpent = Time.realtimeSinceStartup - startTimeInMainMenu;
        DeviceAnalytics.Instance.LogEvent_MainMenuCardSelected(game.id, timeSpent);

        MainMenuViewController[] virtualizedVODCards = FindObjectsOfType<MainMenuViewController>();

        MainMenuManager.Instance.StopRefresh();

        DeviceAnalytics.Instance.LogEvent_GameEntered(game.id);

        if (activateTutorialOnDownloading)
        {
            MainMenuManager.Instance.ShowMenu(MainMenuManager.MenuObject.MenuName.Tutorial, false);
        }

        // If we are still downloading the preloaded game
        while (dataSource.isDownloading)
        {
            // While a background predownload of this item is running, the bar keeps easing toward
            // the shared progress value until that download clears isDownloading.
            if (currentDownloadProgress < game.asset_bundles.Length)
            {
                dataSource.loading = Mathf.Lerp(dataSource.loading, (currentDownloadProgress / game.asset_bundles.Length), lerpSpeed);
                dataSource.percent = dataSource.loading * 100;
            }
            yield return null;
        }
        // Halts the preload queue after its current item, so background downloads no longer
        // compete with this game.
        InteruptOtherDownloads();
        bool downloadFailed = false;
        Action errorCallback = () =>
          {
              downloadFailed = true;
              WarningDialog.Instance.ShowErrorMessage(ASSET_BUNDLE_ERROR_STRING,
                  () =>
                  {
                      MainMenuManager.Instance.Activate(MainMenuManager.MenuObject.MenuName.VOD,
                          () =>
                          {
                              MainMenuManager.Instance.StartRefreshDatabaseCoroutine();
                          });
                  },
                  "Retry");
          };
        // Downloads every bundle of the game again with the error dialog wired in, and enters
        // only if it completes without an error.
        yield return StartCoroutine(
            DownloadAssetBundles(game, dataSource, true, errorCallback)
        );
        if (downloadFailed)
        {
            IsEnteringGame = false;
            yield break;
        }
        StartCoroutine(EnterGame(game, dataSource, virtualizedVODCards));
    }

    private IEnumerator EnterGame(SolveTor.MainMenuGame game, DataSourceItem dataSource, MainMenuViewController[] virtualizedVODCards)
    {
        if (FinalizedEnteringGame != null) FinalizedEnteringGame();

        yield return new WaitForSeconds(3);
        // Open the Loading menu as the content loads
        MainMenuManager.Instance.Activate(MainMenuManager.MenuObject.MenuName.Loading, () => {
            string sport = game.sport;
            bool isLive = game.isLive;

            DataEventsManager.instance.LoadGameData(game, (bool gameDatabaseLoaded) =>
            {
                if (gameDatabaseLoaded)
                {
                    // Load the game
                    MainMenuManager.Instance.Deactivate(MainMenuManager.MenuObject.MenuName.Loading, () =>
                    {
                        Action loadMainLevel = () => {
                            // The main level loads only after the camera darkening fade finishes.
                            NetworkedSceneManager.instance.LoadMainLevel(game.id, sport, isLive);
                        };

                        DarkenerEffect.TryDarkenerFade("camera", true, loadMainLevel);
                    });
                }
                else
                {
                    // On a data load failure the pending load is aborted, and Retry returns to VOD
                    // and restarts the database refresh.
                    DataEventsManager.instance.Abort();
                    WarningDialog.Instance.ShowErrorMessage(WarningDialog.Instance.GetLocalizedStrings().connectionError,
                         () =>
                         {
                             MainMenuManager.Instance.Activate(MainMenuManager.MenuObject.MenuName.VOD,
                             () =>
                             {
                                 MainMenuManager.Instance.StartRefreshDatabaseCoroutine();
                             },
                             false);
                         },
                         "Retry");
                }
            });
        },
        true);

        // Cleared once Activate returns, independent of when its callback runs.
        IsEnteringGame = false;
    }

    private void InteruptOtherDownloads()
    {
        continuePreloading = false;
    }
}

using System;
using System.IO;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TaldeVik;
using TaldeVik.Utils;
using Newtonsoft.Json;

[RequireComponent(typeof(MainMenuDataManager))]
public class DataEventsManager : Coroutiner
{
    /// <summary>
    /// Value of the "type" parameter that start the game
    /// </summary>
    private const string EVENT_TYPE_GAME_START = "gameStart";

    /// <summary>
    /// Type of data to source from
    /// </summary>
    public enum DataSourceMode
    {
        inspector,
        localFile,
        webCalls
    }

    /// <summary>
    /// DataSourceMode set in Editor for testing
    /// </summary>
    [SerializeField]
    private DataSourceMode databaseSourceMode;

    /// <summary>
    /// EventDataSourceMode set in the inspector for testing
    /// </summary>
    [SerializeField]
    private DataSourceMode eventSourceMode;

    /// <summary>
    /// List of sorted events loaded from file or the inspector
    /// </summary>
    [SerializeField]
    private List<GameEvent> gameEvents;

    /// <summary>
    /// Root folder name of the current app's contnet
    /// </summary>
    [SerializeField, Tooltip("Root folder name for the current app's content")]
    private string rootFolderName = string.Empty;

    /// <summary>
    /// GameType representing either a live game or replays
    /// </summary>
    private enum GameType
    {
        Live,
        Replays
    }

    /// <summary>
    /// GameType representing either a live game or replays
    /// </summary>
    private GameType gameType;

    /// <summary>
    /// gameID of the running match
    /// </summary>
    private string gameID;

    public DataSourceMode GetDataSourceMode()
    {
        return databaseSourceMode;
    }

    public bool IsLocalFileMode()
    {
        return GetDataSourceMode() == DataSourceMode.localFile;
    }

    /// <summary>
    /// Singleton for this instance
    /// </summary>
    public static DataEventsManager instance { get; private set; }

    public string RootFolderName
    {
        get
        {
            return rootFolderName;
        }
    }

    /// <summary>
    /// Marks the gameStartTimestamp for processing the replays
    /// </summary>
    private long gameStartTimestamp;

    /// <summary>
    /// Marks the time that the game starts or resumes playing at
    /// </summary>
    private long gameStartRealtime;

    /// <summary>
    /// List of gametime span objects used when simulating replays over gametime
    /// </summary>
    private SolveTor.GameTimeSpan[] timeSpans;

    /// <summary>
    /// Whether replay events have finished loading and are ready for processing
    /// </summary>
    private bool replayEventsReady;

    /// <summary>
    /// Lookup dictionary of event subscriptions
    /// </summary>
    private Dictionary<string, Action<GameEvent>> eventDelegates;

    /// <summary>
    /// Overriedable value for replay speed
    /// </summary>
    [SerializeField]
    private float replaySpeedMultiplier = 1f;

    /// <summary>
    /// Caches timestamps so that DateTime doesn't need parsed again
    /// </summary>
    private static Dictionary<string, long> cachedTimestamps = new Dictionary<string, long>();

    private ReplayDataManager replayDataManager;
    private Dictionary<string, DataManager> dataManagers = new Dictionary<string, DataManager>();

    private IEnumerator processEventsCoroutine;
    private IEnumerator pullLiveEventsCoroutine;
    private const int LiveEventRefreshSeconds = 10;
    private long lastStopTime;
    private long realTimeSinceLastStop;
    private List<GameEvent> remainingReplayEvents;
    private bool replaysStarted;

    /// <summary>
    /// Only the first instance becomes the singleton and survives scene loads; any later copy is
    /// destroyed at once, so per-sport managers always attach to the first object.
    /// </summary>
    void Awake()
    {
        if (instance == null)
        {
            instance = this;

            transform.SetParent(null);
            GameObject.DontDestroyOnLoad(gameObject);

            eventDelegates = new Dictionary<string, Action<GameEvent>>();

            // Outside inspector mode a GameDataManager left on the object would clash with the one
            // added per sport in LoadGameDataCoroutine, so it is removed here.
            if (databaseSourceMode != DataSourceMode.inspector)
            {
                // Destroy development data source (if it exists)
                GameDataManager dataManager = gameObject.GetComponent<GameDataManager>();
                if (dataManager != null)
                {
                    GameObject.Destroy(dataManager);
                }
            }

            MainMenuDataManager mainMenuDataManager = GetComponent<MainMenuDataManager>();
            // MainMenuDataManager and ReplayDataManager are keyed by their database ID so
            // UpdateElement can route elements by the first segment of their address; a duplicate
            // ID would throw here.
            dataManagers.Add(mainMenuDataManager.databaseID, mainMenuDataManager);

            replayDataManager = GetComponent<ReplayDataManager>();
            dataManagers.Add(replayDataManager.databaseID, replayDataManager);

        }
        else
        {
            DestroyImmediate(gameObject);
        }

    }

    /// <summary>
    /// Subscribes to a specific event type
    /// </summary>
    public void Subscribe(string eventName, Action<GameEvent> action)
    {
        // Seeding the key with null lets += combine delegates on a key that did not exist yet.
        if (!eventDelegates.ContainsKey(eventName))
        {
            eventDelegates[eventName] = null;
        }

        eventDelegates[eventName] += action;
    }

    /// <summary>
    /// Unsubscribes from an event
    /// </summary>
    public void Unsubscribe(string eventName, Action<GameEvent> action)
    {
        if (eventDelegates.ContainsKey(eventName))
        {
            eventDelegates[eventName] -= action;
            // When the last handler is removed the key is dropped, so ContainsKey doubles as "has
            // subscribers" in the processing loops.
            if (eventDelegates[eventName] == null)
            {
                eventDelegates.Remove(eventName);
            }
        }
    }

    /// <summary>
    /// Loads the high level data for the replay events
    /// </summary>
    public void LoadReplayData(string path, Action<bool> callback, bool authRequired = true)
    {
        replayDataManager.LoadInitialData(path, callback, databaseSourceMode, authRequired, string.Empty, string.Empty);
    }

    /// <summary>
    /// Loads the high level data for this game
    /// </summary>
    public void LoadGameData(SolveTor.MainMenuGame game, Action<bool> callback)
    {
        StartCoroutine(LoadGameDataCoroutine(game, callback));
    }

    private IEnumerator LoadGameDataCoroutine(SolveTor.MainMenuGame game, Action<bool> callback)
    {
        GameDataManager newDataManager = null;
        if (databaseSourceMode == DataSourceMode.inspector)
        {
            // The GameDataManager should be hooked up in the inspector for debug purposes
            Debug.Log("Local GameDataManager found.  Overriding");
            newDataManager = gameObject.GetComponent<GameDataManager>();
        }
        else
        {
            // The component is added first and one frame is yielded before LoadInitialData is
            // called.
            newDataManager = AddGameDataManager(game.sport);
            yield return null;
        }

        // Two loads report through this callback: the sport database and the replay database.
        int loadedDatabaseCount = 0;
        Action<bool> dataLoadedCallback = (loadedDatabase) =>
        {
            if (loadedDatabase)
            {
                loadedDatabaseCount++;
            }
            else
            {
                // Each failed load calls callback(false) on its own, so a caller can get false
                // twice, or false and then true.
                callback(false);
            }

            // Success fires only when both loads have succeeded, i.e. exactly when the count
            // reaches 2.
            if (loadedDatabaseCount == 2)
            {
                callback(true);
            }
        };

        newDataManager.LoadInitialData(game.id, rootFolderName, dataLoadedCallback, databaseSourceMode);
        // Registered so UpdateElement can find this manager by database ID; loading the same game
        // twice without Abort would add a duplicate key and throw.
        dataManagers.Add(newDataManager.databaseID, newDataManager);

        replayDataManager.LoadInitialData(game.replaysURL, dataLoadedCallback, databaseSourceMode, true, game.id, rootFolderName);
    }

    /// <summary>
    /// Adds the GameDataManager based on the game's sport
    /// </summary>
    private GameDataManager AddGameDataManager(string sport)
    {
        GameDataManager newDataManager = null;

        // An unknown sport returns null, and LoadGameDataCoroutine then fails when it calls
        // LoadInitialData on it.
        if (sport == "basketball")
        {
            newDataManager = gameObject.AddComponent<BasketballGameDataManager>();
        }
        else if (sport == "soccer")
        {
            newDataManager = gameObject.AddComponent<SoccerGameDataManager>();
        }
        else if (sport == "tennis")
        {
            newDataManager = gameObject.AddComponent<TennisGameDataManager>();
        }
        else if (sport == "elbetia")
        {
            newDataManager = gameObject.AddComponent<ElbetiaGameDataManager>();
        }
        else if (sport == "formula1")
        {
            newDataManager = gameObject.AddComponent<F1GameDataManager>();
        }
        else if (sport == "college-football")
        {
            newDataManager = gameObject.AddComponent<FootballGameDataManager>();
        }

        return newDataManager;
    }

    /// <summary>
    /// Starts the live game event stream (or loads the sample data from inspector)
    /// </summary>
    public void StartLiveGameEvents(string gameID, int refreshSeconds = LiveEventRefreshSeconds)
    {
        // In inspector mode the serialized sample list is kept and fed to the live loop instead.
        if (eventSourceMode != DataSourceMode.inspector)
        {
            // The event list will be filled by the web call instead of editor value.
            gameEvents = new List<GameEvent>();
        }

        gameType = GameType.Live;

        this.gameID = gameID;

        // Begins pulling the events in a loop
        pullLiveEventsCoroutine = PullLiveEvents(refreshSeconds);
        StartCoroutine(pullLiveEventsCoroutine);
    }

    /// <summary>
    /// Starts the replay event stream from the dev list or downloaded file
    /// </summary>
    public void StartReplayGameEvents(string gameID)
    {
        this.gameType = GameType.Replays;

        // The local file is read synchronously but parsed in a coroutine; EventsReady stays false
        // until parsing ends.
        if (eventSourceMode == DataSourceMode.localFile)
        {
            string eventDatabaseContentPath = string.Format("{0}/Database/{1}/Events.json", rootFolderName, gameID);
            // Load the events from the Json file instead
            string jsonPath = DataManager.ConvertContentPathToAbsolute(eventDatabaseContentPath);

            using (StreamReader r = new StreamReader(jsonPath))
            {
                string json = r.ReadToEnd();
                replayEventsReady = false;
                StartPersistentCoroutine(WaitForEventDeserialization(json));
            }
        }

        else if (eventSourceMode == DataSourceMode.webCalls)
        {
            replayEventsReady = false;
            WebRequestManager.Instance.RequestGameEvents(gameID, null, (success, json, error) =>
            {
                if (success)
                {
                    replayEventsReady = false;
                }
                else
                {
                    // A failed request is treated as an empty event list, so EventsReady still
                    // turns true and the replay simply has no events.
                    json = "[]";
                }

                StartPersistentCoroutine(WaitForEventDeserialization(json));
            });
        }
        else
        {
            // Sample event data set in the inspector
            foreach (GameEvent gameEvent in gameEvents)
            {
                gameEvent.IndexData();
            }
            replayEventsReady = true;
        }

        // These read the already loaded GameDataManager, so LoadGameData must have completed
        // before replays are started.
        gameStartTimestamp = ParseTimestamp(GameDataManager.instance.GetStartTimestamp(), false);
        timeSpans = ((SolveTor.GameDatabase)GameDataManager.instance.database).baseGameData.timeSpans;

        // Clears replaysStarted so the next StartProcessingEvents restarts the clock and rebuilds
        // the remaining-event copy.
        ResetReplayEvents();
    }

    private IEnumerator WaitForEventDeserialization(string json_string)
    {
        TaldeVik.DeserializeJob<List<GameEvent>> job = new TaldeVik.DeserializeJob<List<GameEvent>>(json_string);

        IEnumerator waitFor = job.WaitFor();
        while (waitFor.MoveNext())
        {
            yield return null;
        }
        // gameEvents is replaced only after parsing finishes, so ProcessEventsReplay keeps waiting
        // while it is null.
        gameEvents = job.output;

        replayEventsReady = true;
    }

    public bool EventsReady()
    {
        // Live events are ready by default
        return gameType == GameType.Live || replayEventsReady;
    }

    public void ResetReplayEvents()
    {
        replaysStarted = false;
    }

    /// <summary>
    /// Either starts or resumes the game events from the list
    /// </summary>
    public void StartProcessingEvents()
    {
        // The first start fixes the replay clock origin; later calls resume from where
        // StopProcessingEvents left off.
        if (!replaysStarted)
        {
            remainingReplayEvents = null;
            gameStartRealtime = GetRealTimeSinceStartup();
            lastStopTime = gameStartRealtime;
            replaysStarted = true;
        }

        // Time spent stopped, later added to gameStartRealtime so a paused replay does not jump
        // ahead. Example: stopped at 10000 ms, resumed at 13000 ms, so the origin moves forward by
        // 3000 ms.
        realTimeSinceLastStop = GetRealTimeSinceStartup() - lastStopTime;

        // Only one processing coroutine runs at a time; a repeated start while running only
        // refreshes the pause offset.
        if (processEventsCoroutine == null)
        {
            if (gameType == GameType.Live)
            {
                processEventsCoroutine = ProcessEventsLive();
            }
            else
            {
                processEventsCoroutine = ProcessEventsReplay();
            }

            StartCoroutine(processEventsCoroutine);
        }
    }

    /// <summary>
    /// Stops processing the events and notes the time so the replay can be resumed
    /// </summary>
    public void StopProcessingEvents()
    {
        lastStopTime = GetRealTimeSinceStartup();

        if (processEventsCoroutine != null)
        {
            StopCoroutine(processEventsCoroutine);
            processEventsCoroutine = null;
        }
    }

    /// <summary>
    /// Resets the replays, unsubscribes all delegates, and stops all coroutines
    /// </summary>
    public void Abort()
    {
        // Only managers flagged destroyOnSceneLoad are dropped; keys are collected first because a
        // dictionary cannot be changed while it is enumerated.
        if (databaseSourceMode != DataSourceMode.inspector)
        {
            List<string> keysToRemove = new List<string>();

            // Destroy every dynamically generated database
            foreach (string key in dataManagers.Keys)
            {
                if (dataManagers[key].destroyOnSceneLoad)
                {
                    GameObject.Destroy(dataManagers[key]);
                    keysToRemove.Add(key);
                }
            }

            foreach (string key in keysToRemove)
            {
                dataManagers.Remove(key);
            }
        }

        StopProcessingEvents();

        // The live pull loop is stopped only for live games; replays never start it.
        if (gameType == GameType.Live && pullLiveEventsCoroutine != null)
        {
            StopCoroutine(pullLiveEventsCoroutine);
            pullLiveEventsCoroutine = null;
        }
    }

    /// <summary>
    /// Deserializes a single JSON element and replaces or adds it to the database
    /// </summary>
    public void UpdateElement(string jsonString, Action callback = null)
    {
        StartPersistentCoroutine(UpdateElementCoroutine(jsonString, callback));
    }
    private IEnumerator UpdateElementCoroutine(string json, Action callback = null)
    {
        var job = new SolveTor.DeserializeJob(json);
        IEnumerator waitFor = job.WaitFor();
        while (waitFor.MoveNext())
        {
            yield return null;
        }

        var elements = (List<SolveTor.DynamicDatabaseElement>)job.output;
        foreach (var element in elements)
        {
            // The first '|' segment of an address is the database ID of the manager that owns the
            // element.
            string[] addresses = element.address.Split('|');
            string rootAddress = addresses[0];

            // Gets the database manager instance
            DataManager outDataManager = null;
            if (dataManagers.TryGetValue(rootAddress, out outDataManager))
            {
                // Updates the element within the database
                outDataManager.UpdateElement(element);
            }
            else
            {
                Debug.LogError("Could not find DataManager for element address: " + element.address);
            }
        }

        if (callback != null)
        {
            callback();
        }
    }
    #region Live Game Events

    /// <summary>
    /// Pulls events from the API, loops every refreshSeconds
    /// </summary>
    private IEnumerator PullLiveEvents(int refreshSeconds)
    {
        // Each request passes the timestamp of the last event received, so later pulls return only
        // newer events.
        string lastCallTimeStamp = null;

        while (true)
        {
            WebRequestManager.Instance.RequestGameEvents(gameID, lastCallTimeStamp, (success, json, error) =>
            {
                if (success)
                {
                    // The callback may run after this coroutine has yielded; events are appended
                    // to gameEvents, which ProcessEventsLive drains from the front.
                    List<GameEvent> events = JsonConvert.DeserializeObject<List<GameEvent>>(json);

                    if (events.Count > 0)
                    {
                        lastCallTimeStamp = events[events.Count - 1].timestamp;

                        foreach (GameEvent gameEvent in events)
                        {
                            gameEvents.Add(gameEvent);
                        }
                    }
                }
            });

            // A refreshSeconds of -1 makes a single request and then ends the loop.
            if (refreshSeconds == -1)
            {
                yield break;
            }

            yield return new WaitForSeconds(refreshSeconds);
        }
    }

    /// <summary>
    /// Processes GameEvents passively so they subscribed managers can respond to them
    /// </summary>
    private IEnumerator ProcessEventsLive()
    {
        while (true)
        {
            // Waits until there are events in the queue then apply them
            while (gameEvents != null && gameEvents.Count > 0)
            {
                // Events are consumed from the front, so the live list only ever holds events not
                // yet handled; events with no subscriber are discarded.
                GameEvent currentEvent = gameEvents[0];
                gameEvents.RemoveAt(0);

                if (eventDelegates.ContainsKey(currentEvent.type))
                {
                    // Events are delayed a bit so that the UI has time to sync up to where on the progress bar these events are supposed to occur
                    long eventTimestamp = ParseTimestamp(currentEvent.timestamp) + 5000;
                    // Ticks are 100 ns units, so dividing by 10000 gives milliseconds. These ticks
                    // count from year 1, not 1970, so the comparison is correct only if
                    // ParseTimestamp uses the same origin.
                    long msBeforeEvent = eventTimestamp - (DateTime.UtcNow.Ticks / 10000); // Total ms when rolled back to Epoch

                    while (msBeforeEvent > 0)
                    {
                        // The WaitForSeconds function only accepts floats
                        if (msBeforeEvent > 1000)
                        {
                            // msBeforeEvent / 1000 is integer division, so a wait of 2500 ms waits
                            // 2 s, and the loop then rechecks the time.
                            yield return new WaitForSeconds(msBeforeEvent / 1000);
                        }
                        else
                        {
                            // Once you're within 1000ms of an event call the event immediately instead of delaying
                            yield return null;
                        }

                        msBeforeEvent = eventTimestamp - (DateTime.UtcNow.Ticks / 10000);
                    }

                    eventDelegates[currentEvent.type](currentEvent);
                }
            }

            yield return null;
        }
    }

    #endregion //Live Game Events

    #region Replays

    /// <summary>
    /// Processes all game events in the replay
    /// </summary>
    private IEnumerator ProcessEventsReplay()
    {
        // Waits for events to load
        while (gameEvents == null)
        {
            yield return null;
        }

        if (remainingReplayEvents == null)
        {
            // Make local copy of events so that the main list doesn't get reset
            remainingReplayEvents = new List<GameEvent>(gameEvents);
        }

        // Moves the origin forward by the time spent paused; on a first start this offset is about
        // zero.
        gameStartRealtime += realTimeSinceLastStop;

        // Loop through all events after waiting for the event's timestamp to pass
        while (remainingReplayEvents.Count > 0)
        {
            GameEvent gameEvent = remainingReplayEvents[0];

            // Events nobody subscribes to are skipped at once without waiting for their time.
            if (eventDelegates.ContainsKey(gameEvent.type))
            {
                long eventTimestamp = ParseTimestamp(gameEvent.timestamp);
                // Scaling real time by the multiplier speeds up the replay. Example: at a
                // multiplier of 2, 1000 ms of real time counts as 2000 ms.
                long currentRealtime = GetRealTimeSinceStartup();
                long currentGrossTime = (long)((currentRealtime - gameStartRealtime) * replaySpeedMultiplier);
                // The event's offset from kickoff in game time, compared with the current game
                // time mapped through the time spans.
                long currentEventTime = eventTimestamp - gameStartTimestamp;
                long currentGameTime = GetGameTime(currentGrossTime);

                // Waits until the event should occur before invoking
                while (currentGameTime < currentEventTime)
                {
                    yield return null;

                    currentRealtime = GetRealTimeSinceStartup();
                    currentGrossTime = (long)((currentRealtime - gameStartRealtime) * replaySpeedMultiplier);
                    currentGameTime = GetGameTime(currentGrossTime);
                }

                eventDelegates[gameEvent.type](gameEvent);
            }
            else
            {
                Debug.Log("Event " + gameEvent.type + " not referenced!");
            }

            // Removed only after the handler runs, so a stop during the wait resumes with this
            // same event.
            remainingReplayEvents.RemoveAt(0);
        }
    }

    /// <summary>
    /// converts realtimeSinceStartup to "game" time, which is essentially realtime minus halftimes and other spans of down times
    /// </summary>
    private long GetGameTime(long currentGrossTime)
    {
        long remainingTime = currentGrossTime;
        long endTimeTotal = 0;

        for (int i = 0; i < timeSpans.Length; i++)
        {
            SolveTor.GameTimeSpan timeSpan = timeSpans[i];

            long startTime = ParseTimestamp(timeSpan.startTime, true);
            endTimeTotal = ParseTimestamp(timeSpan.endTime, true);
            long spanLength = endTimeTotal - startTime;

            if (spanLength > remainingTime)
            {
                // The result is relative to gameStartTimestamp, matching currentEventTime in
                // ProcessEventsReplay.
                return startTime + remainingTime - gameStartTimestamp;
            }
            else
            {
                remainingTime -= spanLength;
            }
        }

        // Once past all spans this returns the end of the last span as an offset plus the time
        // beyond it; with no spans it returns the gross time.
        return timeSpans.Length > 0 ? endTimeTotal - gameStartTimestamp + remainingTime : remainingTime;
    }
    #endregion //Replays

    public static long ParseTimestamp(string eventTimestamp, bool cache = false)
    {
        long timestampAsLong;

        // Only calls with cache set use the cache; the span bounds repeat each frame, while event
        // timestamps do not.
        if (cache && eventTimestamp != null && cachedTimestamps.TryGetValue(eventTimestamp, out timestampAsLong))
        {
            return timestampAsLong;
        }

        // A missing timestamp maps to 0 with a warning rather than throwing.
        if (string.IsNullOrEmpty(eventTimestamp))
        {
            timestampAsLong = 0;
            Debug.LogWarning("Event Timestamp not provided. Using Epoch start.");
        }
        else
        {
            timestampAsLong = TimeUtils.ParseTimestamp(eventTimestamp);
        }

        if (cache && eventTimestamp != null)
        {
            cachedTimestamps[eventTimestamp] = timestampAsLong;
        }

        return timestampAsLong;
    }

    private long GetRealTimeSinceStartup()
    {
        // Converts offset from seconds to ms
        return (long)(Time.realtimeSinceStartup * 1000f);
    }

    [Serializable]
    public class GameEvent
    {
        public string timestamp;

        public string type;

        public Dictionary<string, object> data;

        /// <summary>
        /// Used by the inspector to set event parameters at run time.  It gets indexed as a dictionary at runtime.
        /// </summary>
        [SerializeField]
        private List<GameEventParameter> unindexedData;

        public GameEvent(string eventTime, string type, Dictionary<string, object> data)
        {
            this.timestamp = eventTime;
            this.type = type;
            this.data = data;
        }

        /// <summary>
        /// Converts inspector list of event parameters to a dictionary
        /// </summary>
        public void IndexData()
        {
            // Rebuilds data from the serialized list each call; a repeated parameter id makes Add
            // throw.
            data = new Dictionary<string, object>();

            foreach (GameEventParameter eventParameter in unindexedData)
            {
                data.Add(eventParameter.id, eventParameter.value);
            }
        }

        [Serializable]
        public class GameEventParameter
        {
            public string id;

            public object value;

            public GameEventParameter(string id, object value)
            {
                this.id = id;
                this.value = value;
            }
        }
    }
}

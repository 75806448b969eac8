using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using SolveTor;
using TaldeVik.Security;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// Game datamanagers inherit from this.
/// </summary>
public abstract class GameDataManager : DataManager
{
    /// <summary>
    /// this is a static reference to the active <see cref="GameDataManager"/>
    /// </summary>
    /// <value>
    /// <see cref="GameDataManager"/>
    /// </value>
    public static GameDataManager instance { get; private set; }

    /// <summary>
    /// Return the LiveDatabase
    /// </summary>
    /// <returns>
    /// <see cref="SolveTor.GameLiveDatabase"/>
    /// </returns>
    public abstract GameLiveDatabase GetLiveDatabase();

    /// <summary>
    /// Sets the new LiveDatabase.
    /// </summary>
    /// <param name="newLiveDatabase">
    /// <see cref="SolveTor.GameLiveDatabase"/>
    /// </param>
    public abstract void SetLiveDatabase(GameLiveDatabase newLiveDatabase);

    /// <summary>
    /// This is loads the <see cref="SolveTor.GameLiveDatabase"/>.
    /// </summary>
    protected abstract void LoadGameLiveDatabase();

    /// <summary>
    /// This subscribes events to the LiveDatabase.
    /// </summary>
    protected abstract void SubscribeToEvents();

    /// <summary>
    /// Used to represent deserialization states from the DataManager
    /// </summary>
    private enum DeserializationState
    {
        Idle,
        Pending,
        Complete
    }

    /// <summary>
    /// Keeps track of the current DeserializationState
    /// </summary>
    private DeserializationState deserializationState;

    /// <summary>
    /// Return the string for the start date of the game (via timeSpans).
    /// Reports empty string if unavailable.
    /// </summary>
    public string GetStartTimestamp() {
        // The cast assumes every concrete manager's database is a GameDatabase; any other Database
        // type throws here.
        GameTimeSpan[] timeSpans = ((GameDatabase) database).baseGameData.timeSpans;

        // A missing or empty span list yields an empty string, so callers must treat empty as "no
        // start time".
        if (timeSpans == null || timeSpans.Length == 0) {
            return string.Empty;
        }

        return timeSpans[0].startTime;
    }

    /// <summary>
    /// Game managers are torn down on scene load, unlike the menu and replay managers, which return
    /// false.
    /// </summary>
    public override bool destroyOnSceneLoad => true;

    /// <summary>
    /// Holds each event subscription name string that is mapped to an Action
    /// </summary>
    private Dictionary<string, Action<DataEventsManager.GameEvent>> eventListeners =
        new Dictionary<string, Action<DataEventsManager.GameEvent>>();

    /// <summary>
    /// This is called by the GameManager to update the <see cref="SolveTor.Database"/> with initial values
    /// </summary>
    /// <param name="gameID">
    /// The Game's ID
    /// </param>
    /// <param name="rootFolderName">
    /// The folder name for this particular game
    /// </param>
    /// <param name="callback">
    /// The callback invoked when the initial data was loaded <see cref="bool"/>
    /// </param>
    /// <param name="mode">
    /// The current <see cref="DataEventsManager.DataSourceMode"/>
    /// </param>
    public void LoadInitialData(string gameID, string rootFolderName, Action<bool> callback, DataEventsManager.DataSourceMode mode) {
        // Each branch must end by calling callback exactly once on success; in webCalls mode it is
        // only invoked after the POV request returns, not when the game data arrives.
        switch (mode) {
            //Load locally from json file via editor
            case DataEventsManager.DataSourceMode.localFile:
                // A fresh instance replaces any previous game's data before the file is read into
                // it.
                database = (Database) Activator.CreateInstance(databaseType);
                string initialDatabasePath = rootFolderName + "/Database/" + gameID + "/Game.json";
                Deserialize(ConvertContentPathToAbsolute(initialDatabasePath));
                HandleElementLoaded(database);
                // Replay events start only after HandleElementLoaded, so listeners see the loaded
                // hierarchy before the first event.
                DataEventsManager.instance.StartReplayGameEvents(gameID);
                callback(true);
                break;
            //Load Remotely via Web Calls
            case DataEventsManager.DataSourceMode.webCalls:
                database = (Database) Activator.CreateInstance(databaseType);

                // Runs after POVs load. The token request is only made when auth is not bypassed
                // and the menu entry for gameID asks for it; a gameID missing from mainMenuGames
                // throws here.
                void POVCallback(bool povsLoaded, string error) {
                    callback(povsLoaded);
                    if (!AuthManager.Instance.BypassAuth() && MainMenuDataManager.instance.mainMenuDatabase.mainMenuGames[gameID].requestAuth) {
                        WebRequestManager.Instance.RequestAccountTokens((tokensLoaded, json, err) => {
                            if (tokensLoaded) {
                                GameDatabase game = ((GameDatabase) database);
                                // Tokens arrive after callback has already fired, so consumers
                                // cannot rely on accountTokens being set when loading completes.
                                game.accountTokens = JsonUtility.FromJson<AccountTokens>(json);
                            }
                        });
                    }
                }

                void GameDatabaseCallback(bool gameDatabaseLoaded, string error) {
                    if (gameDatabaseLoaded) {
                        HandleElementLoaded(database);
                        // Live games pass 10 and finished games pass -1 to StartLiveGameEvents;
                        // the meaning of these values lives in DataEventsManager.
                        if (MainMenuDataManager.instance.mainMenuDatabase.mainMenuGames[gameID].isLive) {
                            DataEventsManager.instance.StartLiveGameEvents(gameID, 10);
                        }
                        else {
                            DataEventsManager.instance.StartLiveGameEvents(gameID, -1);
                        }

                        // POVs are requested only after the game database has loaded and event
                        // streaming has started.
                        WebRequestManager.Instance.RequestAndLoadPOVs(gameID, POVCallback);
                    }
                    else {
                        Debug.LogError("Could not load Game Database. Error: " + error);
                        callback(false);
                    }
                }

                WebRequestManager.Instance.RequestAndLoadSelectedGame(gameID, GameDatabaseCallback);
                break;
            default:
                // Any other mode reuses the database already assigned, so it must be non-null
                // here.
                database.UpdateHierarchy();
                HandleElementLoaded(database);
                DataEventsManager.instance.StartReplayGameEvents(gameID);
                callback(true);
                break;
        }
    }

    private void Start() {
        // The first instance becomes the singleton. Later copies destroy themselves before
        // subscribing, so events are never handled twice.
        if (instance == null) {
            instance = this;
            // Unparenting is required because DontDestroyOnLoad only works on root objects.
            transform.SetParent(null);
            DontDestroyOnLoad(gameObject);
            LoadGameLiveDatabase();
            SubscribeToEvents();
            // The broadcast loop is started only once, by the surviving instance.
            StartPersistentCoroutine(BroadcastDatabaseChanges());
            return;
        }

        DestroyImmediate(gameObject);
    }

    /// <summary>
    /// Clean up after ourselves. e.g remove Listeners for the DataEventsManager
    /// </summary>
    protected virtual void OnDestroy() {
        // Every handler added by SubscribeNewEvent is removed here, so DataEventsManager.instance
        // must still exist when this runs.
        foreach (string eventName in eventListeners.Keys) {
            DataEventsManager.instance.Unsubscribe(eventName, eventListeners[eventName]);
        }
    }

    /// <summary>
    /// This is a private class used to store data to be deserialized on another thread
    /// </summary>
    private class DeserializerParams
    {
        public Type type;
        public string address;
        public DataEventsManager.GameEvent gameEvent;

        public DeserializerParams(Type type, string address, DataEventsManager.GameEvent gameEvent) {
            this.type = type;
            this.address = address;
            this.gameEvent = gameEvent;
        }
    }

    /// <summary>
    /// A list of classes that contain the data required to re-serial events into live database
    /// </summary>
    private List<DeserializerParams> deserializationParams = new List<DeserializerParams>();

    /// <summary>
    /// A temporary buffer to copy which allows for deserialization params to continue being added
    /// to deserializationParams while it's deserializing
    /// </summary>
    private List<DeserializerParams> buffer = new List<DeserializerParams>();

    /// <summary>
    /// A continuous coroutine that broadcasts the live game database to live elements
    /// that are subscribed to it.
    /// </summary>
    /// <returns>
    /// <see cref="IEnumerator"/>
    /// </returns>
    private IEnumerator BroadcastDatabaseChanges() {
        while (true) {
            //Only proceed if there are deserialization params to proceed.
            if (deserializationParams.Count > 0 && deserializationState != DeserializationState.Pending) {
                StartPersistentCoroutine(DeserializeParamsCoroutine());
            }

            yield return null;
        }
    }

    /// <summary>
    /// Performs a deep clone on a serializable object. i.e: to generate a copy of "GameLiveDatabase"
    /// </summary>
    /// <param name="source">
    /// Serializable Object
    /// </param>
    /// <typeparam name="T">
    /// The type of the Object
    /// </typeparam>
    /// <returns>
    /// Deep Copy of serializable Object
    /// </returns>
    private static T DeepClone<T>(T source) {
        // A non-serializable type is only logged; BinaryFormatter will then throw on Serialize.
        if (!typeof(T).IsSerializable) {
            Debug.LogError("Property is not serializable");
        }

        if (ReferenceEquals(source, null)) {
            return default;
        }

        // The round trip through a memory stream gives a copy that shares no references with
        // source.
        IFormatter formatter = new BinaryFormatter();
        Stream stream = new MemoryStream();
        using (stream) {
            formatter.Serialize(stream, source);
            stream.Seek(0, SeekOrigin.Begin);
            return (T) formatter.Deserialize(stream);
        }
    }

    private IEnumerator DeserializeParamsCoroutine() {
        
        // While the state is Complete, another coroutine may be queued; waiting for Idle keeps
        // passes from overlapping.
        while (deserializationState != DeserializationState.Idle) {
            yield return null;
        }
        
        // The current live database is cloned on a low-priority thread, so edits happen off the
        // main thread and off the instance that listeners are holding.
        deserializationState = DeserializationState.Pending;
        GameLiveDatabase liveDatabase = GetLiveDatabase();
        bool isDone = false;
        GameLiveDatabase updatedDatabase = null;
        Thread deserializationThread = null;
        Thread deepCloneThread = new Thread(() => {
            updatedDatabase = DeepClone(liveDatabase);
            isDone = true;
        }) {
            Priority = ThreadPriority.Lowest
        };
        deepCloneThread.Start();

        while (!isDone) {
            yield return null;
        }

        // The queue is swapped into buffer before the worker starts. Events that arrive from now
        // on go into deserializationParams and wait for the next pass.
        deserializationState = DeserializationState.Complete;
        List<string> updatedAddresses = new List<string>();
        buffer.Clear();
        buffer.AddRange(deserializationParams);
        deserializationParams.Clear();
        isDone = false;
        deserializationThread = new Thread(() => {
            foreach (DeserializerParams dParams in buffer) {
                // Events are applied in arrival order, so a later event for the same element
                // overwrites an earlier one.
                updatedDatabase.ReplaceChildElement(DeserializeGameEvent(dParams));

                // Each address is recorded once, so a listener fires at most once per address per
                // pass.
                if (!updatedAddresses.Contains(dParams.address)) {
                    updatedAddresses.Add(dParams.address);
                }
            }

            isDone = true;
            deserializationThread.Abort();
        });
        deserializationThread.Start();

        while (!isDone) {
            yield return null;
        }

        // The clone is swapped in on the main thread, after all edits are finished.
        SetLiveDatabase(updatedDatabase);

        foreach (string updatedAddress in updatedAddresses) {
            foreach (string running_address in new List<string>(liveDelegates.Keys)) {
                // The match is by substring, so a listener on "SoccerGame" fires for
                // "SoccerGame|goals".
                if (liveDelegates.ContainsKey(running_address) && updatedAddress.Contains(running_address)) {
                    liveDelegates[running_address](updatedDatabase);
                }
            }
        }

        // Idle is set last, which lets the next queued pass begin.
        updatedAddresses.Clear();

        deserializationState = DeserializationState.Idle;
    }

    /// <summary>
    /// Updates the current live database model by replacing it with a new model at the specific address
    /// </summary>
    /// <param name="address">
    /// Location in live database model to be updated
    /// </param>
    /// <param name="element">
    /// Element replacing the old element found at the address
    /// </param>
    protected void UpdateLiveElement(string address, DynamicDatabaseElement element) {
        // The element is mutated in place, on the main thread, with no clone. Listeners are
        // notified immediately for every delegate key contained in address.
        element.address = address;
        DynamicDatabaseElement liveDB = GetLiveDatabase();
        liveDB.ReplaceChildElement(element);

        foreach (string running_address in new List<string>(liveDelegates.Keys)) {
            if (liveDelegates.ContainsKey(running_address) && address.Contains(running_address)) {
                liveDelegates[running_address](GetLiveDatabase());
            }
        }
    }

    /// <summary>
    /// Helper to handle the post-instantiation of new classes (given a type) and automatically
    /// saving data samples to the live database after processing.
    /// </summary>
    /// <param name="eventName">
    /// The DataEvents Subscription name
    /// </param>
    /// <param name="type">
    /// The Runtime type to allocate to
    /// </param>
    /// <param name="address">
    /// The address where the element exists to update
    /// </param>
    protected void SubscribeNewEvent(string eventName, Type type, string address) {
        // Handlers only enqueue, so they are cheap on the thread that raises them. Parsing happens
        // later in DeserializeParamsCoroutine.
        Action<DataEventsManager.GameEvent> handler = gameEvent =>
            deserializationParams.Add(new DeserializerParams(type, address, gameEvent));

        // Dictionary.Add throws if the same eventName is subscribed twice.
        eventListeners.Add(eventName, handler);
        DataEventsManager.instance.Subscribe(eventName, handler);
    }

    /// <summary>
    /// Deserialize a game event on a background thread.
    /// </summary>
    /// <param name="dParams">To deserialize</param>
    /// <returns>Dynamically allocated DynamicDatabaseElement of type dParams.type. Null if deserialization failed.</returns>
    private DynamicDatabaseElement DeserializeGameEvent(DeserializerParams dParams) {
        // dParams.type needs a public parameterless constructor, or CreateInstance throws.
        object newObject = Activator.CreateInstance(dParams.type);

        if (!(newObject is DynamicDatabaseElement)) {
            Debug.Log("Can't update element \"" + dParams.address + "\" with event: " + dParams.gameEvent.timestamp);
            return null;
        }

        foreach (string key in dParams.gameEvent.data.Keys) {
            bool isProperty = false;
            MemberInfo memberInfo = null;
            Type deserializingType = newObject.GetType();
            // Each key is looked up as a public field, then a public property, walking up the base
            // classes. The first match wins, and the field is preferred at each level.
            while (memberInfo == null) {
                if (deserializingType == null) {
                    break;
                }

                memberInfo = deserializingType.GetField(key);
                isProperty = false;
                if (memberInfo == null) {
                    memberInfo = deserializingType.GetProperty(key);
                    isProperty = true;
                }

                deserializingType = deserializingType.BaseType;
            }

            if (memberInfo != null) {
                Type fieldType;
                if (isProperty) {
                    fieldType = ((PropertyInfo)memberInfo).PropertyType;
                }
                else {
                    fieldType = ((FieldInfo)memberInfo).FieldType;
                }

                Action<object> SetData = newValue => {
                    if (isProperty) {
                        ((PropertyInfo)memberInfo).SetValue(newObject, newValue, null);
                    }
                    else {
                        ((FieldInfo)memberInfo).SetValue(newObject, newValue);
                    }
                };

                // Each supported type has a parser that logs and falls back to zero, false, empty
                // or Vector2.zero on bad input, so a single bad key never aborts the element.
                if (fieldType.IsEnum) {
                    SetData(GetValueEnum(key, dParams.gameEvent, fieldType));
                }
                else if (fieldType == typeof(JSONVector2)) {
                    SetData(GetVector2(key, dParams.gameEvent));
                }
                else if (fieldType == typeof(int)) {
                    SetData(GetValueInt(key, dParams.gameEvent));
                }
                else if (fieldType == typeof(long)) {
                    SetData(GetValueLong(key, dParams.gameEvent));
                }
                else if (fieldType == typeof(bool)) {
                    SetData(GetValueBool(key, dParams.gameEvent));
                }
                else if (fieldType == typeof(float)) {
                    SetData(GetValueFloat(key, dParams.gameEvent));
                }
                else if (fieldType == typeof(string)) {
                    SetData(GetString(key, dParams.gameEvent));
                }
                else {
                    Debug.LogError(
                        $"Unsupported field type \"{fieldType}\" on field name \"{memberInfo.Name}\" on event {dParams.gameEvent.timestamp}. Reverting to Deep Reflection which results in a massive perf hit.");
                    object data = GetObject(key, dParams.gameEvent);
                    Type dataType = fieldType;

                    /*
                     * This block performes a "Deep Reflection"
                     *
                     * To parse a "JObject" into a specific type, you have to use a Generic Function, which means
                     * that it MUST be a compile time operation OR use a deep reflection to figure out the Generic calls we need
                     *
                     * This performs 'newObject.field = JObject.ToObject<T>'
                     * where T is not known at design time.
                     */
                    JContainer jObject = (JContainer) data;
                    // This picks JContainer.ToObject<T>() with no parameters, closed over the
                    // member type at runtime. A value that is not a JContainer fails the cast
                    // above.
                    MethodInfo method = typeof(JContainer).GetMethod("ToObject", new Type[] { });
                    object resultingObject = method.MakeGenericMethod(dataType).Invoke(jObject, new object[] { });
                    SetData(resultingObject);
                }
            }
            else {
                Debug.LogWarning(
                    $"Could not find field name \"{key}\" on type \"{dParams.type}\" with event {dParams.gameEvent.timestamp}.");
            }
        }

        DynamicDatabaseElement databaseElement = (DynamicDatabaseElement)newObject;

        // A dictionary element's address gains its ID, for example "SoccerGame|goals" plus ID 7
        // becomes "SoccerGame|goals|7".
        if (databaseElement is DynamicDatabaseDictionaryElement) {
            databaseElement.address = dParams.address + "|" +
                                     ((DynamicDatabaseDictionaryElement)databaseElement).elementID;
        }
        else {
            databaseElement.address = dParams.address;
        }

        return databaseElement;
    }

    private object GetObject(string key, DataEventsManager.GameEvent gameEvent) {
        if (gameEvent.data.ContainsKey(key)) {
            return gameEvent.data[key];
        }

        Debug.LogError("Key \"" + key + "\" is missing in event: " + gameEvent.timestamp);
        return null;
    }

    /// <summary>
    /// Safely gets a string from a game event.
    /// </summary>
    private string GetString(string key, DataEventsManager.GameEvent gameEvent) {
        if (gameEvent.data.ContainsKey(key)) {
            return gameEvent.data[key].ToString();
        }

        Debug.LogError("Key \"" + key + "\" is missing in event: " + gameEvent.timestamp);
        return string.Empty;
    }

    private object GetValueEnum(string key, DataEventsManager.GameEvent gameEvent, Type enumType) {
        string raw = GetString(key, gameEvent);
        // IsDefined is case sensitive and matches names or numeric strings. A failure returns
        // boxed int 0 rather than an enum value.
        if (Enum.IsDefined(enumType, raw)) {
            return Enum.Parse(enumType, raw);
        } else {
            Debug.LogError("Key \"" + key + "\" with value \"" + raw + "\" cannot be parsed as enum \"" + enumType.ToString() + "\" with event: " + gameEvent.timestamp);
            return 0;
        }
    }

    /// <summary>
    /// Safely reads an int from a game event. Returns zero if unavailable.
    /// </summary>
    private int GetValueInt(string key, DataEventsManager.GameEvent gameEvent) {
        string raw = GetString(key, gameEvent);

        if (int.TryParse(raw, out int result)) {
            return result;
        }

        Debug.LogError("Key \"" + key + "\" with value \"" + raw + "\" cannot be parsed as an int with event: " +
                       gameEvent.timestamp);
        return 0;
    }

    /// <summary>
    /// Safely reads a long from a game event. Returns zero if unavailable.
    /// </summary>
    private long GetValueLong(string key, DataEventsManager.GameEvent gameEvent) {
        string raw = GetString(key, gameEvent);

        if (long.TryParse(raw, out long result)) {
            return result;
        }

        Debug.LogError("Key \"" + key + "\" with value \"" + raw + "\" cannot be parsed as a long with event: " +
                       gameEvent.timestamp);
        return 0;
    }

    /// <summary>
    /// Safely reads a bool from a game event. Returns false if unavailable.
    /// </summary>
    private bool GetValueBool(string key, DataEventsManager.GameEvent gameEvent) {
        string raw = GetString(key, gameEvent);

        if (bool.TryParse(raw, out bool result)) {
            return result;
        }

        Debug.LogError("Key \"" + key + "\" with value \"" + raw + "\" cannot be parsed as a bool with event: " +
                       gameEvent.timestamp);
        return false;
    }

    /// <summary>
    /// Safely reads a float from a game event. Returns zero if unavailable.
    /// </summary>
    private float GetValueFloat(string key, DataEventsManager.GameEvent gameEvent) {
        string raw = GetString(key, gameEvent);

        // Parsing uses the invariant culture, so "1.5" parses as 1.5 whatever the device culture
        // is.
        if (float.TryParse(raw, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out float result)) {
            return result;
        }

        Debug.LogError("Key \"" + key + "\" with value \"" + raw +
                       "\" cannot be parsed as a decimal with event: " +
                       gameEvent.timestamp);
        return 0;
    }

    /// <summary>
    /// Safely reads a Vector2 from a game event. Returns zero if unavailable.
    /// </summary>
    private JSONVector2 GetVector2(string key, DataEventsManager.GameEvent gameEvent) {
        string raw = GetString(key, gameEvent);
        // Expects "x,y", for example "3.5,-2" gives (3.5, -2). Extra parts are ignored, and a part
        // that fails to parse stays 0.
        string[] arrRaw = raw.Split(new char[] {','});

        if (arrRaw.Length >= 2) {
            float[] arrResults = new float[2];
            for (int i = 0; i < 2; i++) {
                if (float.TryParse(arrRaw[i], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out float result)) {
                    arrResults[i] = result;
                }
                else {
                    Debug.LogError("Key \"" + key + "\" with value \"" + raw +
                                   "\" cannot be parsed as a Vector2 with event: " +
                                   gameEvent.timestamp);
                }
            }

            return (JSONVector2)new Vector2(arrResults[0], arrResults[1]);
        }

        Debug.LogError("Key \"" + key + "\" with value \"" + raw +
                       "\" cannot be parsed as a Vector2 with event: " +
                       gameEvent.timestamp);
        return (JSONVector2)Vector2.zero;
    }
}

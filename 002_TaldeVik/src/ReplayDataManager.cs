using System;
using SolveTor;
using UnityEngine;

/// <summary>
/// This controls the static reference to the <see cref="ReplayDataManager"/> <br></br>
/// and loads the replay database.
/// </summary>
public class ReplayDataManager : DataManager
{
    /// <summary>
    /// The static instance for the <see cref="ReplayDataManager"/>
    /// </summary>
    /// <value>
    /// <see cref="ReplayDataManager"/>
    /// </value>
    public static ReplayDataManager instance { get; private set; }

    [SerializeField]
    private ReplayDatabase replayDatabase;

    public override Database database {
        get => replayDatabase;
        set => replayDatabase = (ReplayDatabase) value;
    }

    /// <summary>
    /// The name of the database file inside the content folder
    /// </summary>
    [SerializeField]
    private string contentFolderFileName = "ReplayDatabase.json";

    public override bool destroyOnSceneLoad => false;

    protected override Type databaseType => typeof(ReplayDatabase);

    private void Awake() {
        if (instance == null) {
            instance = this;
            transform.SetParent(null);
            DontDestroyOnLoad(gameObject);
            return;
        }

        DestroyImmediate(gameObject);
    }

    /// <summary>
    /// This is called by the GameManager to update the initial values of the database
    /// </summary>
    public void LoadInitialData(string path, Action<bool> callback, DataEventsManager.DataSourceMode mode, bool authRequired = true, string gameID = "", string rootFolderName = "") {
        // An empty path counts as success with nothing loaded, and the callback still fires.
        if (string.IsNullOrEmpty(path)) {
            callback(true);
            return;
        }

        switch (mode) {
            //Load locally from json file via editor
            case DataEventsManager.DataSourceMode.localFile:
                // In localFile mode the given path is ignored and rebuilt from rootFolderName and
                // gameID.
                path = rootFolderName + "/Database/" + gameID + "/Replays.json";
                Deserialize(ConvertContentPathToAbsolute(path));
                database.UpdateHierarchy();
                HandleElementLoaded(database);
                callback(true);
                break;
            //Load Remotely via Web Calls
            case DataEventsManager.DataSourceMode.webCalls:
                RefreshReplay(path, authRequired, callback);
                break;
            default:
                // Other modes reuse the already assigned replay database, which must be non-null.
                database.UpdateHierarchy();
                HandleElementLoaded(database);
                callback(true);
                break;
        }
    }

    private void RefreshReplay(string path, bool authRequired, Action<bool> firstTimeCallback) {
        RequestAndLoadReplays(path, firstTimeCallback, authRequired);
        // Unloading is only started here. It does not wait for the replay request to finish.
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// This replaces the ReplayDatabase only (as we will be loading new (potentially now private) replays in webCalls mode)
    /// </summary>
    public void Load360Videos(string path, Action<bool> callback) {
        // Passes false for authRequired.
        RequestAndLoadReplays(path, callback, false);
    }

    private void RequestAndLoadReplays(string path, Action<bool> callback, bool authRequired) {
        // The callback fires exactly once, with true or false, after the request completes.
        WebRequestManager.Instance.RequestAndLoadReplays(path, (gameDatabaseLoaded, error) => {
            if (gameDatabaseLoaded) {
                database.UpdateHierarchy();
                HandleElementLoaded(database);
                callback(true);
            } else {
                Debug.LogError("Could not load replay Database. Error: " + error);
                callback(false);
            }
        }, authRequired);
    }
}

using System;
using System.IO;
using SolveTor;
using UnityEngine;

/// <summary>
/// This controls the static reference to the <see cref="MainMenuDataManager"/> <br></br>
/// and loads the main menu database.
/// </summary>
public class MainMenuDataManager : DataManager
{
    /// <summary>
    /// The static instance for the <see cref="MainMenuDataManager"/>
    /// </summary>
    /// <value>
    /// <see cref="MainMenuDataManager"/>
    /// </value>
    public static MainMenuDataManager instance { get; private set; }

    /// <summary>
    /// This field is the backing store for database, and the cast in its setter rejects any other
    /// Database type.
    /// </summary>
    [SerializeField]
    public MainMenuDatabase mainMenuDatabase;

    public override Database database {
        get => mainMenuDatabase;
        set => mainMenuDatabase = (MainMenuDatabase) value;
    }

    /// <summary>
    /// The name of the database file inside the content folder
    /// </summary>
    [SerializeField]
    private string contentFolderFileName = "Menu.json";

    /// <summary>
    /// The menu data outlives scene loads, so later scenes can read mainMenuGames.
    /// </summary>
    public override bool destroyOnSceneLoad => false;
    
    protected override Type databaseType => typeof(MainMenuDatabase);

    private void Awake() {
        if (instance == null) {
            instance = this;
            transform.SetParent(null);
            DontDestroyOnLoad(gameObject);
            return;
        }

        DestroyImmediate(gameObject);
    }

    private void Start() {
        // In webCalls mode nothing is loaded here. A missing local file is only logged, and the
        // serialized data is then used as it is.
        if (DataEventsManager.instance.GetDataSourceMode() != DataEventsManager.DataSourceMode.webCalls) {
            if (DataEventsManager.instance.GetDataSourceMode() == DataEventsManager.DataSourceMode.localFile) {
                string databasePath = DataEventsManager.instance.RootFolderName + "/Database/" + contentFolderFileName;
                string dbFilePath = ConvertContentPathToAbsolute(databasePath);

                if (File.Exists(dbFilePath)) {
                    Debug.Log("Reading from content folder");
                    Deserialize(dbFilePath);
                } else {
                    Debug.LogError("Database couldnt be loaded. No file found at: " + dbFilePath);
                }    
            }

            // Runs both after a local file load and in other non-web modes.
            mainMenuDatabase.UpdateHierarchy();
            HandleElementLoaded(mainMenuDatabase);
        }
    }
}

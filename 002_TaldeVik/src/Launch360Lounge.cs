using UnityEngine;


/// <summary>
/// Insert script into a VRbutton ad it will fade and load the 360 video containing Lounge scene
/// </summary>
public class Launch360Lounge : MonoBehaviour
{
	[SerializeField]
	private VRButton launchButton;

	[SerializeField]
	private GameObject loadingDialog;

    void Start() {
        // Subscribe to the database to get the path to the 360 video list
        MainMenuDataManager.instance.Subscribe("mainMenuGames", HandleDatabaseLoaded);
    }

    /// <summary>
    /// Removes the handler so that the manager does not call back into a destroyed object.
    /// </summary>
    void OnDestroy() {
        MainMenuDataManager.instance.Unsubscribe("mainMenuGames", HandleDatabaseLoaded);
    }

    void HandleDatabaseLoaded(SolveTor.Database database) {
        var mainMenuDatabase = (SolveTor.MainMenuDatabase) database;

        // Init with lambda instead of regular function (called when button is clicked)
        launchButton.Init(() => {
            MainMenuManager.Instance.Activate(MainMenuManager.MenuObject.MenuName.Loading);
            Load360Videos(mainMenuDatabase.replays360URL);
        });
    }
				
    /// <param name="path"> Path is the location of the video URL path.</param>
    /// <summary>
    /// Load360Videos is used to pull videos from path on the local host or web and call the Darkener on success
    /// </summary>
    private void Load360Videos(string path)
    {
		// The dialog is hidden before the request goes out, whatever the result.
		loadingDialog.SetActive(false);
        ReplayDataManager.instance.Load360Videos(path, (success) => {
            // On failure only an error is logged, and the Loading menu stays active.
            if (success) {
				DarkenerEffect.TryDarkenerFade("camera", true, () => UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("Lounge360"));
			} else {
                Debug.LogError("Unable to download 360 video list");
            }
        });
    }
}

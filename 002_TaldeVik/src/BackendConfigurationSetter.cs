/*
 * Chooses the broadcaster backend at start-up and then moves on to the first real scene. A stored
 * flag skips the choice on later runs. Otherwise, a deep link whose client id names a known
 * partner, or a direct call to a public setter, writes ClientId and ServerUrl. LoadNextScene then
 * saves the flag, drops the deep-link listener, dispatches a settings fetch and opens the scene
 * that fits the headset type. Awake also switches the canvas render mode to suit magic window or
 * headset.
 */
using TaldeVik;
using UnityEngine;
using UnityEngine.SceneManagement;
using TaldeVik.Services.VrInput;
using Zenject;
using TaldeVik.ApplicationActions;
using Redux;
using TaldeVik.Configuration;
using TaldeVik.Deeplinking;

public class BackendConfigurationSetter : MonoBehaviour
{
    [SerializeField] private Canvas displayCanvas;
    [Inject] IVrHeadset headset;
    [Inject] ApplicationState applicationState;
    [Inject] Store store;

    private string url = string.Empty;

    private void Awake()
    {
        EventManager.AddListener<DeeplinksEvent>(Events.DEEPLINK_RECEIVED, EventHandlerDeeplinkReceived);
        // Any stored value other than "false" counts as set up, so on later runs Awake goes
        // straight to the next scene.
        if (PlayerPrefs.GetString("CONFIGURATION_HAS_BEEN_SETUP", "false") != "false")
        {
            LoadNextScene();
        }

        //If the headset is supposed to be magic window but canvas isn't configured to screen space camera set it right away
        if (headset.IsMagicWindow && displayCanvas.renderMode != RenderMode.ScreenSpaceCamera)
        {
            displayCanvas.renderMode = RenderMode.ScreenSpaceCamera;
        }
        //If the headset is a real headset and the canvas is configured to screen space camera set it to world space right away
        else if (!headset.IsMagicWindow && displayCanvas.renderMode == RenderMode.ScreenSpaceCamera)
        {
            displayCanvas.renderMode = RenderMode.WorldSpace;
        }
    }

    /// <summary>
    /// Matching ignores case and works by substring, and the first partner checked wins. A client
    /// id naming neither partner leaves the configuration unchanged, and no scene is loaded.
    /// </summary>
    private void EventHandlerDeeplinkReceived(object sender, DeeplinksEvent e)
    {
        //Check the client id of the deeplink and configure if it matches
        if (e.DeeplinksArgs.tormetro_client_id.ToLower().Contains("daltetec"))
        {
            SetDALTETECConfiguration();
        }
        else if (e.DeeplinksArgs.tormetro_client_id.ToLower().Contains("dalvedor"))
        {
            SetDalvedorConfiguration();
        }
    }
    //Sets ClientId and ServerUrl and loads the next scene
    public void SetDALTETECConfiguration()
    {
        ConfigurationManager.BuildConfiguration.ClientId = "daltetec-vr";
        ConfigurationManager.BuildConfiguration.ServerUrl = "https://cf-partner-a-prod.cdn.example/";
        LoadNextScene();
    }

    public void SetDalvedorConfiguration()
    {
        ConfigurationManager.BuildConfiguration.ClientId = "dalvedor-vr";
        ConfigurationManager.BuildConfiguration.ServerUrl = "https://cf-partner-b-prod.cdn.example/";
        LoadNextScene();
    }



    public void RedirectToWhiteLabelApp()
    {
        Application.OpenURL("https://whitelabel-app.example");
    }
    /// <summary>
    /// Load next scene based on the headset bring used
    /// </summary>
    private void LoadNextScene()
    {
        //Mark configuration as set
        PlayerPrefs.SetString("CONFIGURATION_HAS_BEEN_SETUP", "true");
        //Remove the DEEPLINK_RECEIVED callback
        EventManager.RemoveListener<DeeplinksEvent>(Events.DEEPLINK_RECEIVED, EventHandlerDeeplinkReceived);
        //Refresh settings
        store.Dispatch(new FetchSettings());

        //If Magic Window, load SplashScreen and if not load CardboardModeSelect
        if (ConfigurationManager.BuildConfiguration.Hmd == HeadsetType.MagicWindow)
        {
            SceneManager.LoadScene("SplashScreen");
        }
        else
        {
            SceneManager.LoadScene("CardboardModeSelect");

        }
    }

    /// <summary>
    /// Hands the URL to an Android plugin that opens it in a browser, passing the current Unity
    /// activity as its context.
    /// </summary>
    public void OpenURL(string url)
    {
        // The URL is kept so that OnApplicationQuit can open it again.
        this.url = url;

        AndroidJavaObject currentActivity = null;
        using (AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            currentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        }

        using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.taldevikvr.launchbrowserplugin.LaunchBrowserClass"))
        {
            AndroidJavaObject _instance = pluginClass.CallStatic<AndroidJavaObject>("instance");
            _instance.Call("setContext", currentActivity);
            _instance.Call("launchBrowser", url);
        }
    }

    private void OnApplicationQuit()
    {
        // On quit, if the Oculus manager exists, the last requested URL is opened again. It is
        // then cleared so it is not reused.
        if(OVRManager.instance != null && !string.IsNullOrEmpty(url))
        {
            OpenURL(url);
        }

        url = string.Empty;
    }
}

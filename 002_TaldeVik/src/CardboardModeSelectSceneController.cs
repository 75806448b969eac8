/*
 * Shows a mode-select screen whose logo and background sprites come from the build configuration,
 * or, on a tablet, skips the screen and forces magic window mode. Either path sets the injected
 * headset's magic window flag before loading the SplashScreen scene. Releasing Escape quits from
 * this screen.
 */
using TaldeVik.Services.VrInput;
using TaldeVik;
using TaldeVik.Configuration;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Zenject;

public class CardboardModeSelectSceneController : MonoBehaviour
{
    [SerializeField]
    private GameObject selectExperienceUI;

	[SerializeField]
    private Image brandLogo;

	[SerializeField]
    private Image background;

    [Inject]
    private IVrHeadset headset;

	private void Awake()
	{
		brandLogo.sprite = ConfigurationManager.BuildConfiguration.ModeSelectBrandLogo;
		background.sprite = ConfigurationManager.BuildConfiguration.ModeSelectBackground;
	}

	void Start()
    {
        if (PlatformManager.DeviceIsTablet())
        {
            // Tablets never see the selection UI, and the flag is set before StartApp so it is
            // already in place when the scene change is requested.
            headset.IsMagicWindow = true;
            StartApp();
        }
        else
        {
            InitSelectScreen();
        }
    }

    void InitSelectScreen()
    {
        selectExperienceUI.SetActive(true);
    }

    void Update()
    {
        ProcessBackButton();
    }

    void ProcessBackButton()
    {
        // On Android the hardware back button is reported as Escape, so releasing it quits the app
        // here.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            Application.Quit();
        }
    }

    public void SelectVRMode()
    {
        headset.IsMagicWindow = false;
        StartApp();
    }

    public void SelectMagicWindowMode()
    {
        headset.IsMagicWindow = true;
        StartApp();
    }

    void StartApp()
    {
        SceneManager.LoadScene("SplashScreen");
        // Freeing unreferenced assets here releases what this screen loaded once the scene change
        // takes effect.
        Resources.UnloadUnusedAssets();
    }
}

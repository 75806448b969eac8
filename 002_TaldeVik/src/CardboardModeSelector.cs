using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using System.Collections;

/// <summary>
/// This class should be added to an empty DontDestroyOnLoad Object
/// in a Login scene. Once the player has logged in, they will be
/// moved to a screen to select between VR mode and Magic Window mode.
/// Once they have made a selection and the countdown has elapsed, it will
/// move onto the game scene, carrying its mode state with it.
/// Tablets skip the selection and move on directly.
/// </summary>
public class CardboardModeSelector : MonoBehaviour
{
	private bool isVRmode = false;
	[SerializeField]
	private string sceneToLoad;

	[SerializeField]
	private GameObject vrOnButton;
	[SerializeField]
	private GameObject vrOffButton;
	[SerializeField]
	private GameObject eventSystem;
	private GvrHead ourCardboardHead;

	[SerializeField]
	private GameObject selectExperienceUI;
	[SerializeField]
	private GameObject countDownUI;
	[SerializeField]
	private GameObject vrIcon;
	[SerializeField]
	private GameObject phoneIcon;
	[SerializeField]
	private Image background;
	[SerializeField]
	private Image countDownFill;
	[SerializeField]
	private Transform countDownEndCap;
	[SerializeField]
	private Text countDownText;

	[SerializeField]
	private int countDownDuration;
	[SerializeField]
	private float fadeTime;
	[SerializeField]
	private CanvasGroup countdown;
	private float startTime;
	private float displayTime;
    private bool isTablet;
    private bool uiActive = true;

	public delegate void OnModeChanged(bool isVRMode);

    /// <summary>
    /// Raised when the VR mode is toggled, passing the new VR mode state.
    /// </summary>
    public static event OnModeChanged ModeChanged;

    public bool VRMode {
		get{
			return isVRmode;
		} 
		// The setter is empty, so any assignment is ignored. The mode only changes through the
		// Select methods and ToggleVRMode.
		set{}
    }

    /// <summary>
    /// Use Start to Persist the Login Screen and its canvas groups/associated child transforms
    /// </summary>
	void Start () 
    {
		// The selector outlives the scene change so that OnLevelWasLoaded can apply the chosen
		// mode to the new scene.
		DontDestroyOnLoad(gameObject);
        isTablet = DeviceIsTablet();

		if(isTablet) {
			StartApp();
		} else {
			InitSelectScreen();
		}
    }

    /// <summary>
    /// At the select Screen, hide the VR toggle buttons, the mode icons and the countdown, show the selection UI and reset the display time to the countdown duration.
    /// </summary>
	private void InitSelectScreen() 
	{
		vrOnButton.SetActive(false);
		vrOffButton.SetActive(false);
		vrIcon.SetActive(false);
		phoneIcon.SetActive(false);
		countDownUI.SetActive(false);
		selectExperienceUI.SetActive(true);
		// Resets displayTime so that the check in Update does not fire while the countdown is
		// hidden.
		displayTime = countDownDuration;
	}

    /// <summary>
    /// Each update check whether the countdown UI is active and update the display time. If the displayTime is less than or equal to 0 empty the countDownText in the Scene and run the StartApp function to load the next scene. 
    /// </summary>
	void Update () 
	{
        // Cleared by StartApp, so the scene load runs only once even though this object survives
        // the load.
        if(uiActive) {
            if(countDownUI.activeSelf) {
                float totalTime = countDownDuration;
                // Uses realtimeSinceStartup, so the countdown keeps running while Time.timeScale
                // is 0. With a duration of 5 and 2 s elapsed, displayTime is 3.
                displayTime = totalTime - (Time.realtimeSinceStartup - startTime);
                countDownText.text = Math.Ceiling(displayTime).ToString("F0");

                // Goes 0 to 1 as the countdown runs, and past 1 once displayTime turns negative.
                // The end cap turns the same fraction of a full circle.
                countDownFill.fillAmount = 1 - displayTime / totalTime;
                countDownEndCap.localEulerAngles = new Vector3(0, 0, -countDownFill.fillAmount * 360);
            }

            // Checked even with the countdown hidden, so a countDownDuration of 0 or less loads
            // the scene on the first frame of the select screen.
            if(displayTime <= 0) {
                countDownText.text = string.Empty;
                StartApp();
            }

            ProcessBackButton();
        }
    }

    /// <summary>
    /// Used when the back button is pressed, takes us back to our regular selection menu
    /// </summary>
    private void ProcessBackButton() 
	{
        if(Input.GetKeyUp(KeyCode.Escape)){
            // Back during the countdown returns to the selection screen. Back on the selection
            // screen quits the app.
            if(countDownUI.activeSelf)
                InitSelectScreen();
            else
                Application.Quit();
        }
	}

    /// <summary>
    /// Callable from a VR button. Set isVRMode to true, then prepcountdown
    /// </summary>
	public void SelectVRMode() 
	{
		isVRmode = true;
		PrepCountdown();
	}

    /// <summary>
    /// Callable from VR button. Set isVRMode to false, and then call PrepCountDown
    /// </summary>
	public void SelectMagicWindowMode() 
	{
		isVRmode = false;
		PrepCountdown();
	}

    /// <summary>
    /// Fade in the countdown screen and turn on the icon for the selected mode (if isVRMode is true then vr icon is present, otherwise the phone icon)
    /// </summary>
	private void PrepCountdown()
	{
		// The alpha only ever rises. After a back press it is never reset, so a second fade starts
		// from where the first one stopped.
		StartCoroutine(FadeInCountdownScreen());

		if(isVRmode) {
			vrIcon.SetActive(true);
		} else {
			phoneIcon.SetActive(true);
		}

		// Marks where the countdown starts; Update measures elapsed time from here.
		startTime = Time.realtimeSinceStartup;
	}

    /// <summary>
    /// This function is not used explicitly in this script, but is callable from a VR button to call to switch VR modes. Invert the VR Mode boolean, apply it to the viewer, set magic window mode accordingly and recenter, update toggle button UI, reset button hovering when entering VR mode and notify ModeChanged subscribers, if there are any. 
    /// </summary>
	public void ToggleVRMode() 
	{
		isVRmode = !isVRmode;

		GvrViewer.Instance.VRModeEnabled = isVRmode;
		// Buttons switch to tap activation when not in VR mode.
		VRButton.IsMagicWindow = !isVRmode;
		GvrViewer.Instance.Recenter();

        UpdateToggleButtonUI();
		if(isVRmode) {
			ResetButtonHovering();	// if in magicwindow mode, hovering won't activate things
		}

        if(ModeChanged != null) {
			ModeChanged(isVRmode);
		}	
	}

    /// <param name="level">Level.</param>
    /// <summary>
    /// When any level other than the first one has been loaded, apply the selected mode to the newly loaded scene. 
    /// </summary>
    private void OnLevelWasLoaded(int level) 
	{
		// Level 0 is the build index of the first scene, where the selector itself lives; any
		// other scene gets the mode applied.
		if(level != 0) {
			InitApp();
		}
	}

    /// <summary>
    /// Stop processing the selection UI, and then switch scenes to our sceneToload
    /// </summary>
	private void StartApp()
	{
		uiActive = false;
		SceneManager.LoadScene(sceneToLoad);
	}

    /// <summary>
    /// Set VRModeEnabled on the viewer from our selected mode. Then update the toggle button UI, if we are not in VRmode then we set it to magic window. Finally recenter the view so that the device keeps the same orientation.
    /// </summary>
    private void InitApp()
	{
		GvrViewer.Instance.VRModeEnabled = isVRmode;
		UpdateToggleButtonUI();
		VRButton.IsMagicWindow = !isVRmode;
		GvrViewer.Instance.Recenter();
	}

    /// <summary>
    /// If we are a tablet, turn off both toggle buttons. If we are in VR mode, display the OFF button to leave VR. Otherwise display the toggle button ON version to set the user into VR mode. 
    /// </summary>
	private void UpdateToggleButtonUI()
	{
        if(isTablet) {
            vrOffButton.SetActive(false);
		    vrOnButton.SetActive(false);
        } else {
		    if(isVRmode) {
                vrOffButton.SetActive(true);
			    vrOnButton.SetActive(false);				
		    }
            else {
                vrOnButton.SetActive(true);
			    vrOffButton.SetActive(false);
		    }
        }
	}

    /// <summary>
    /// Finds all VR buttons in the scene and updates their hovering state. 
    /// </summary>
    private void ResetButtonHovering()
	{
		VRButton[] buttons = FindObjectsOfType<VRButton>();
		foreach(VRButton button in buttons) {
			button.UpdateHovering();
		}
	}

    /// <summary>
    /// Enable the countdown screen, then fade in its canvas group over fadeTime seconds.
    /// </summary>
	private IEnumerator FadeInCountdownScreen()
	{
		countDownUI.SetActive(true);
		float timeRemaining = fadeTime;
		while(timeRemaining > 0) {
			// Over fadeTime seconds the steps add up to 1. A fadeTime of 0 skips the loop and
			// leaves the alpha unchanged.
			countdown.alpha += Time.deltaTime / fadeTime;
			timeRemaining -= Time.deltaTime;
			yield return null;
		}
	}

    /// <summary>
    /// Returns boolean feedback as to whether a device is or is not a tablet. Computes the width and height of the screen in inches from the dpi of the device, and from those the diagonal, which is then compared to ascertain whether it is a tablet or a phone. 
    /// </summary>
	private bool DeviceIsTablet()
	{
        float ourWidth = Screen.width / Screen.dpi;      // inches.
		float ourHeight = Screen.height / Screen.dpi;

        float dist = Mathf.Sqrt(Mathf.Pow(ourWidth, 2) + Mathf.Pow(ourHeight, 2));

        // Diagonal in inches, e.g. 3 x 5.33 in gives about 6.1, so phone; 4.5 x 8 in gives about
        // 9.2, so tablet.
        return dist > 6.5f;
    }
}

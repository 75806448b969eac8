using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Attach this script to anything that should function as an escape hatch for the scene/game. 
/// Clicking on a VR Button to invoke this script will escape the current scene to MainMenu builder location. 
/// </summary>

public class ExitToMainMenu : MonoBehaviour
{
	/// <summary>
	/// Must be assigned in the Inspector, because Awake calls Init on it.
	/// </summary>
	[SerializeField]
	private VRButton button;

    void Awake()
    {
        // Wire up the button to fade out and return to the main menu when triggered
        button.Init(() => DarkenerEffect.TryDarkenerFade("camera", true, () => SceneManager.LoadSceneAsync("MainMenu")));  // when exiting a scene, quick async fade and transition to MainMenu level.
    }
}

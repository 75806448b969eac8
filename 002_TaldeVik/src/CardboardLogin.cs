using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

/// <summary>
/// This script is used on the Login scene for cardboard VR.
/// It forces a fixed screen orientation and waits for the
/// user to press Play to load the scene.
/// </summary>
public class CardboardLogin : MonoBehaviour
{
    [SerializeField]
    private Button loginButton;
    [SerializeField]
    private string loggedInSceneName;

    private void Start()
    {
        // Don't allow rotation from orientation set for game
        Screen.orientation = ScreenOrientation.Portrait;

        // On play button pressed, load game
        loginButton.onClick.AddListener(() => {
            // Set before the load, so the next scene opens in landscape.
            Screen.orientation = ScreenOrientation.LandscapeLeft;
            SceneManager.LoadScene(loggedInSceneName);
        });
    }	
}

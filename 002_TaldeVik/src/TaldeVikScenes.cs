/*
 * The app's scenes by name: IsActiveScene tells whether the named scene is the active one.
 */
using UnityEngine.SceneManagement;

public static class TaldeVikScenes
{
    public static bool IsActiveScene(string sceneName)
    {
        return SceneManager.GetActiveScene().name == sceneName;
    }
}

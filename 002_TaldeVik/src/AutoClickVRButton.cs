/*
 * Clicks the required VRButton automatically and without end. A coroutine started once in Start
 * waits delay seconds of real time, calls InvokeOnClick, and repeats while the GameObject itself
 * is active.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

[RequireComponent(typeof(VRButton))]
public class AutoClickVRButton : Coroutiner
{
    [SerializeField]
    private VRButton vrButton;

    [SerializeField]
    private float delay = 10;

    private void Start()
    {
        StartPersistentCoroutine(Click());
    }

    private IEnumerator Click()
    {
        while (true)
        {
            if (gameObject.activeSelf)
            {
                float startTime = Time.realtimeSinceStartup;
                // Real time is used, so the wait ignores Time.timeScale. activeSelf is checked
                // only before each wait, not during it.
                while (startTime + delay > Time.realtimeSinceStartup)
                {
                    yield return null;
                }
                vrButton.InvokeOnClick();
                yield return null;
            }
            yield return null;
        }
    }
}

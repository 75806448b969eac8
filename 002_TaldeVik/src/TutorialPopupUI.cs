/*
 * Shows a tutorial popup while gaze hovers a linked crosshair listener, until a PlayerPrefs flag
 * marks the tutorial complete. The hover handlers on the two listeners only record state and set a
 * dirty flag. A per-frame coroutine reads that flag, checks completion, and then shows, hides or
 * destroys the visual. A second coroutine waits for the linked listener to appear before
 * subscribing to it. An optional gaze timer on the popup's own listener writes the completion
 * flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialPopupUI : Coroutiner
{
    public const string TUTORIAL_ID_PREFIX = "TUTORIAL_ID_PREFIX";

    [SerializeField]
    public string tutorialID;
    [SerializeField]
    private GameObject crosshairListenerObjects;
    [SerializeField]
    private CrosshairListener selfCrosshairListener;
    [SerializeField]
    private GameObject visualRoot;
    [SerializeField]
    private bool autoCompleteTutorial;

    private bool crosshairListenerDown;
    private bool selfCrosshairListenerDown;
    private CrosshairListener crosshairListener;
    private bool visualNeedsRefreshing;

    public static void FlagTutorialAsComplete(string tutorialID)
    {
        // Completion is stored per tutorial as the int 1 under the prefix joined to the ID, e.g.
        // ID "Replay" uses the key "TUTORIAL_ID_PREFIXReplay".
        PlayerPrefs.SetInt(TUTORIAL_ID_PREFIX + tutorialID, 1);
    }

    private static bool IsTutorialComplete(string tutorialID)
    {
        // A missing key reads as 0, so tutorials that were never flagged count as incomplete.
        return PlayerPrefs.GetInt(TUTORIAL_ID_PREFIX + tutorialID) == 1;
    }

    private void Start()
    {
        bool tutorialComplete = IsTutorialComplete(tutorialID);
        if (!tutorialComplete)
        {
            // Hidden at start; it appears only after the linked listener reports a hover.
            visualRoot.SetActive(false);
            selfCrosshairListener.onHoverStart += HandleSelfHoverStart;
            selfCrosshairListener.onHoverEnd += HandleSelfHoverEnd;
            visualNeedsRefreshing = true;
            StartPersistentCoroutine(InitCoroutine());
            StartPersistentCoroutine(RefreshVisualsCoroutine());
        }
        else
        {
            // For an already completed tutorial the visual is removed and the component disabled.
            Destroy(visualRoot);
            this.enabled = false;
        }
    }

    private void OnDestroy()
    {
        selfCrosshairListener.onHoverStart -= HandleSelfHoverStart;
        selfCrosshairListener.onHoverEnd -= HandleSelfHoverEnd;
        // The linked listener stays null if InitCoroutine never found it, so it is only
        // unsubscribed when it was assigned.
        if (crosshairListener != null)
        {
            crosshairListener.onHoverStart -= HandleHoverStart;
            crosshairListener.onHoverEnd -= HandleHoverEnd;
        }
    }

    private IEnumerator InitCoroutine()
    {
        // Polls once per frame until the component exists on crosshairListenerObjects, then
        // subscribes exactly once.
        while (crosshairListener == null)
        {
            crosshairListener = crosshairListenerObjects.GetComponent<CrosshairListener>();
            yield return null;
        }
        crosshairListener.onHoverStart += HandleHoverStart;
        crosshairListener.onHoverEnd += HandleHoverEnd;
    }

    private IEnumerator RefreshVisualsCoroutine()
    {
        while (true)
        {
            if (visualNeedsRefreshing)
            {
                bool tutorialComplete = IsTutorialComplete(tutorialID);
                if (tutorialComplete)
                {
                    Destroy(visualRoot);
                    this.enabled = false;
                }
                else
                {
                    // Shown when the linked listener is hovered, but hidden only when neither
                    // listener is hovered, so gazing at the popup itself keeps it visible after
                    // the linked hover ends.
                    if (crosshairListenerDown)
                    {
                        visualRoot.SetActive(true);
                    }
                    if (!crosshairListenerDown && !selfCrosshairListenerDown)
                    {
                        visualRoot.SetActive(false);
                    }
                }
                // Cleared so the check runs again only after a hover handler sets the flag.
                visualNeedsRefreshing = false;
            }
            yield return null;
        }
    }

    private void HandleHoverStart(MagicWindowActions curAction)
    {
        crosshairListenerDown = true;
        visualNeedsRefreshing = true;
    }

    private void HandleHoverEnd(MagicWindowActions curAction)
    {
        crosshairListenerDown = false;
        visualNeedsRefreshing = true;
    }

    private void HandleSelfHoverStart(MagicWindowActions curAction)
    {
        selfCrosshairListenerDown = true;
        visualNeedsRefreshing = true;
        if (autoCompleteTutorial)
        {
            StartPersistentCoroutine(AutoCompletionCoroutine());
        }
    }

    private void HandleSelfHoverEnd(MagicWindowActions curAction)
    {
        selfCrosshairListenerDown = false;
        visualNeedsRefreshing = true;
    }

    private IEnumerator AutoCompletionCoroutine()
    {
        // Uses real time, so the timer is unaffected by Time.timeScale.
        float gazeStartTime = Time.realtimeSinceStartup;
        while (selfCrosshairListenerDown)
        {
            // Gaze must stay on the popup for over 3 seconds; ending the hover ends the loop
            // without flagging. Flagging does not set visualNeedsRefreshing, so the visual is
            // destroyed on the next hover change.
            if (Time.realtimeSinceStartup - gazeStartTime > 3f)
            {
                FlagTutorialAsComplete(tutorialID);
                yield break;
            }
            yield return null;
        }
    }
}

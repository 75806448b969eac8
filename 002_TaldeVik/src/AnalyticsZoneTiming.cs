/*
 * Times each crosshair gaze on a zone and counts the frames drawn during it, and only warns when
 * the zone name is empty. A coroutine started in Start counts frames while the gazing flag, which
 * the hover handlers set and clear, is true.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AnalyticsZoneTiming : MonoBehaviour {

    [SerializeField] private CrosshairListener crosshairListener;
    [SerializeField] private bool suiteOnly;
    [SerializeField] private POVManager povManager;
    [SerializeField] private string zoneName = string.Empty;

    private bool isLocalCrosshairGazing = false;
    private float timeOnHoverStart;
    private int frames = 0;

    private void Start() {

        crosshairListener.onHoverStart += delegate (MagicWindowActions curAction) {
            // Repeated start events during one gaze keep the first start time and frame count.
            if (!isLocalCrosshairGazing)
            {
                timeOnHoverStart = Time.realtimeSinceStartup;
                frames = 0;
            }
            isLocalCrosshairGazing = true;
        };

        crosshairListener.onHoverEnd += delegate (MagicWindowActions curAction) {
            if (isLocalCrosshairGazing)
            {
                if (zoneName != string.Empty)
                {
                    if (!suiteOnly || (suiteOnly && povManager.getCurrentPOV().ID == "1 POV"))
                    {
                        float timeSpentOnZone = (Time.realtimeSinceStartup - timeOnHoverStart) * 1000;
                        // Frames per second over the gaze: 90 frames in 1500 ms gives 90 / 1.5 =
                        // 60.
                        long fps = (long)(frames / (timeSpentOnZone / 1000f));
                    }
                }
                else Debug.LogWarning("Define zone name !");
            }
            isLocalCrosshairGazing = false;
        };

        StartCoroutine(AddFrame());
    }

    private System.Collections.IEnumerator AddFrame() {
        while (true) {
            // Adds one per frame, since yielding null resumes on the next frame.
            if (isLocalCrosshairGazing) frames++;            
            yield return null;
        }
    }
}

/*
 * Waits for a reset event and, in magic-window mode, clears the headset root's rotation and
 * recentres the headset after a short real-time delay.
 */
using System;
using System.Collections;
using TaldeVik.Services.VrInput;
using UnityEngine;
using Zenject;

namespace TaldeVik.Utils.Camera
{
    public class ResetPlayerCamera : MonoBehaviour
    {
        [Inject]
        private IVrHeadset headset;

        private void Awake()
        {
            EventManager.AddListener<string, EventArgs>("EVENT_RESET_PLAYER_CAMERA_MW", ResetPlayerCameraMW);
        }

        void ResetPlayerCameraMW(object sender, EventArgs e)
        {
            if (headset.IsMagicWindow)
            {
                if (headset != null)
                {
                    StartCoroutine(WaitToResetCamera());
                }
                // The listener is removed after the first magic-window event, so the reset happens
                // at most once per component.
                EventManager.RemoveListener<string, EventArgs>("EVENT_RESET_PLAYER_CAMERA_MW", ResetPlayerCameraMW);
            }
        }

        IEnumerator WaitToResetCamera()
        {
            // Real-time waiting is not affected by Time.timeScale.
            yield return new WaitForSecondsRealtime(0.1f);
            headset.Root.transform.rotation = Quaternion.identity;
            headset.Recenter();
        }
    }
}

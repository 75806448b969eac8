/*
 * Each Space key press flips the enabled state of this object's VRCapture component, if it has
 * one.
 */
using UnityEngine;
using VRPanorama;

public class RecordingController : MonoBehaviour {

	void Update () {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            VRCapture capture = gameObject.GetComponent<VRCapture>();
            if (capture != null)
            {
                capture.enabled = !capture.enabled;
            }
        }
    }
}

using UnityEngine;

//The Default MW VRButton requires that you inherit this script, override the SetLerp method, and drag it onto the same game object as the VRButton component.
public abstract class VRButtonGazeEffectBase : MonoBehaviour {

    /// <summary>
    /// Called with gaze progress; 0 should show no fill and 1 full fill.
    /// </summary>
    public abstract void SetLerp(float lerp);
}

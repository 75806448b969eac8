/*
 * Turns this object to face lookAtObject, or away from it, when Rotate is called, and by default
 * then removes itself; it also runs in the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RotateToLookAt : MonoBehaviour {
    
    public Transform lookAtObject;
    public bool lookAway;
    public bool destroyAfterUse = true;

    void Awake() {
        Debug.LogWarning("This object still has RotateToLookAt attached !", gameObject);
    }

    public void Rotate() {
        gameObject.transform.LookAt(lookAtObject.position);
        if (lookAway) {
            gameObject.transform.Rotate(new Vector3(0f, 180f, 0f));
        }
        if (destroyAfterUse) {
            // Removes only this component, not the GameObject.
            DestroyImmediate(this);
        }
    }
}

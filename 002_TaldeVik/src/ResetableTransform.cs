/*
 * Stores a snapshot of the local position and rotation and restores either one or both on request.
 * Until OverrideOriginalWithCurrentTransform runs, the snapshot holds the default struct values.
 */
using UnityEngine;

public class ResetableTransform : MonoBehaviour
{
    private Vector3 origPosition;
    private Quaternion origRotation;

    public void OverrideOriginalWithCurrentTransform()
    {
        origPosition = transform.localPosition;
        origRotation = transform.localRotation;
    }

    public void ResetTransform()
    {
        transform.localPosition = origPosition;
        transform.localRotation = origRotation;
    }

    public void ResetRotation()
    {
        transform.localRotation = origRotation;
    }

    public void ResetPosition()
    {
        transform.localPosition = origPosition;
    }
}

using UnityEngine;

/// <summary>
/// How far the view has turned since the pose last recorded: by touch (the look target) and by
/// the head (the camera). The POV pins stay pressed while either passes their threshold.
/// </summary>
public partial class TouchLook
{
    public float LastTouchRotationDeltaAngle()
    {
        return cameraTarget == null ? 0f : Quaternion.Angle(lastRecordTouchRotation, cameraTarget.localRotation);
    }

    public float LastHeadTrackDeltaAngle()
    {
        return cameraTargetZoom == null ? 0f : Quaternion.Angle(lastRecordHeadPose, cameraTargetZoom.transform.rotation);
    }

    public void UpdateLastRecordHeadPose()
    {
        if (cameraTarget != null)
        {
            lastRecordTouchRotation = cameraTarget.localRotation;
        }
        if (cameraTargetZoom != null)
        {
            lastRecordHeadPose = cameraTargetZoom.transform.rotation;
        }
    }
}

using UnityEngine;
using UnityEngine.UI;

public class TablePOVButtonUI : POVButtonUI
{
    [SerializeField]
    Transform arrows;

    public void SetRotation(float zRotationDegrees)
    {
        // per design arrow should rotate, buttons should always hover above table perpendicular
        arrows.transform.rotation = Quaternion.AngleAxis(zRotationDegrees, Vector3.back);
    }

    public void SetPOVEnabled(bool enabled)
    {
        this.vrButton.SetIsSelected(enabled);
    }
}

using System.Collections.Generic;
using SolveTor;
using UnityEngine;

/// <summary>
/// The POV button's parts that the older POV code uses: the POV it leads to, its gaze button and
/// the collider the pointer hovers, the optional schematic, the pipe drawn from the viewer to the
/// pin, and the icons of the players watching from that POV.
/// </summary>
public partial class POVButtonUI
{
    [HideInInspector] public string POVID;
    [SerializeField] public VRButton vrButton;
    [SerializeField] public Collider backgroundCollider;
    [SerializeField] POVSchematic schematic;

    Transform pipe;

    public POVSchematic Schematic { get { return schematic; } }

    /// <summary>A pin that asks for pipes gets one, running from the pin to its pipe target.</summary>
    public void CreatePipe(Transform cameraRoot, GamePOVPin pin)
    {
        if (!pin.usePipes)
        {
            return;
        }
        pipe = new GameObject("Pipe").transform;
        pipe.SetParent(transform, true);
        RefreshPipe(cameraRoot, pin);
    }

    public void RefreshPipe(Transform cameraRoot, GamePOVPin pin)
    {
        if (pipe == null)
        {
            return;
        }
        Vector3 target = cameraRoot.position + (Vector3)pin.pipeTargetPosition;
        pipe.position = (transform.position + target) / 2f;
        pipe.rotation = Quaternion.LookRotation(target - transform.position);
        pipe.localScale = new Vector3(1f, 1f, Vector3.Distance(transform.position, target));
    }

    public void ClearIcons()
    {
        if (playersAtPovView != null)
        {
            playersAtPovView.Clear();
        }
    }

    public void SetProfiles(List<PhotonPlayer> players)
    {
        if (playersAtPovView == null)
        {
            return;
        }
        foreach (var player in players)
        {
            playersAtPovView.Add(player.UserId);
        }
    }
}

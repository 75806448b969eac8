/*
 * Turns this object into a hover target for one row. When the crosshair starts hovering it, the
 * row at the serialized index is selected through the assigned ChangeSelectedRow. Single-player
 * scenes get a CrosshairListener and other scenes a NetworkedCrosshairListener; hover end does
 * nothing.
 */
using UnityEngine;

[RequireComponent(typeof(PhotonView))]
public class RowSelectionTrigger : MonoBehaviour {

    [SerializeField] int index;
    [SerializeField] ChangeSelectedRow changeSelectedRow;

    void Awake() {
        // Setup crosshair listener
        // On hover change the selected row

        if (NetworkedSceneManager.instance.IsSinglePlayer()) { // single player case
            var listener = gameObject.AddComponent<CrosshairListener>();
            listener.onHoverEnd += (curAction) => { return; };
            listener.onHoverStart += (curAction) => { changeSelectedRow.SelectRow(index); return; };
        }
        else { // networking case
            var crosshair = gameObject.AddComponent<NetworkedCrosshairListener>();
            crosshair.onHoverEnd += (curAction) => { return; };
            crosshair.onHoverStart += (curAction) => { changeSelectedRow.SelectRow(index); return; };
        }
    }
}

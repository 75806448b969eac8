/*
 * Switches which of two team panels is shown when the crosshair starts hovering the left or right
 * team collider. Awake adds networked hover listeners to both colliders and exposes them through
 * public properties. isCurrentlyLeft records the visible side. A switch hides the current side's
 * background, player list and card and calls HoverDown on its tab, then shows the other side and
 * calls HoverUp.
 */
using UnityEngine;
using UnityEngine.UI;

public class SwitchDisplayedTeam : MonoBehaviour {
    
    [SerializeField] BoxCollider teamColliderLeft;
    [SerializeField] BoxCollider teamColliderRight;

    [SerializeField] Image backgroundLeft;
    [SerializeField] Image backgroundRight;

    [SerializeField] GameObject playersListLeft;
    [SerializeField] GameObject playersListRight;

    [SerializeField] GameObject playerCardLeft;
    [SerializeField] GameObject playerCardRight;

    [SerializeField] HoverOnSelected teamTabLeft;
    [SerializeField] HoverOnSelected teamTabRight;

    /// <summary>
    /// Starts true, so hovering the left collider does nothing until the right side has been
    /// selected once.
    /// </summary>
    bool isCurrentlyLeft = true;
    public CrosshairListener switchToLeftListener { get; private set; }
    public CrosshairListener switchToRightListener { get; private set; } 

    void Awake() {
        switchToLeftListener = teamColliderLeft.gameObject.AddComponent<NetworkedCrosshairListener>();
        switchToRightListener = teamColliderRight.gameObject.AddComponent<NetworkedCrosshairListener>();

        switchToLeftListener.onHoverStart += SwitchToLeft;
        switchToRightListener.onHoverStart += SwitchToRight;

        switchToLeftListener.onHoverStart += (curAction) => { return; };
        switchToLeftListener.onHoverStart += (curAction) => { return; };
    }

    void SetActiveLeft(bool active) {
        backgroundLeft.gameObject.SetActive(active);
        playersListLeft.gameObject.SetActive(active);
        playerCardLeft.gameObject.SetActive(active);
        if (active) {
            teamTabLeft.HoverUp();
        } else {
            teamTabLeft.HoverDown();
        }
    }
    void SetActiveRight(bool active) {
        backgroundRight.gameObject.SetActive(active);
        playersListRight.gameObject.SetActive(active);
        playerCardRight.gameObject.SetActive(active);
        if (active) {
            teamTabRight.HoverUp();
        }
        else {
            teamTabRight.HoverDown();
        }
    }

    /// <summary>
    /// Hovering the side already shown changes nothing. The right side is hidden before the left
    /// side is shown.
    /// </summary>
    void SwitchToLeft(MagicWindowActions curAction) {
        if (!isCurrentlyLeft) {
            SetActiveRight(false);
            SetActiveLeft(true);
            isCurrentlyLeft = true;
        }
    }

    void SwitchToRight(MagicWindowActions curAction) {
        if (isCurrentlyLeft) {
            SetActiveLeft(false);
            SetActiveRight(true);
            isCurrentlyLeft = false;
        }
    }
}

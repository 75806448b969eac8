/*
 * Drives a clickable schematic image. Clicks on its VR button reach OnClickCallback only in
 * magic-window mode and while the canvas group is interactable. The button animator's layers
 * follow the Cardboard mode: Start subscribes to mode changes and OnDestroy unsubscribes. Callers
 * resize the schematic from a pin distance through UpdateImageSizeBaseOnPinDistance.
 */
using TaldeVik.Core;
using UnityEngine;
using System;

public class POVSchematic : MonoBehaviour
{
    [SerializeField]
    URLImage sourceImage;
    public URLImage SourceImage
    {
        get { return this.sourceImage; }
    }

    [SerializeField]
    CanvasGroup canvasGroup;

    public System.Action OnClickCallback;

    [SerializeField]
    private VRButton vrButton;

    [SerializeField]
    private Animator POVButtonAnimator;

    [SerializeField]
    private VRButtonSprite backgroundColliderVRButtonSprite;

    void Awake()
    {
        this.vrButton.Init(() => { this.OnClickSchematic(); });
    }

    void Start()
    {
        CardboardModeSelector.ModeChanged += UpdatePINAnimation;
        // The current mode is applied once here, so the animator layers are set before any
        // ModeChanged event arrives.
        UpdatePINAnimation(!PlatformManager.IsMagicWindow()); 
    }

    void OnDestroy()
    {
        CardboardModeSelector.ModeChanged -= UpdatePINAnimation;    
    }

    private void UpdatePINAnimation(bool isVRMode)
    {
        this.backgroundColliderVRButtonSprite.SetIsDown(false);
        // Exactly one of layers 1 and 2 has weight 1: layer 2 in VR mode, layer 1 in magic-window
        // mode.
        if (isVRMode)
        {
            this.POVButtonAnimator.SetLayerWeight(1, 0);
            this.POVButtonAnimator.SetLayerWeight(2, 1);
        }
        else
        {
            this.POVButtonAnimator.SetLayerWeight(1, 1);
            this.POVButtonAnimator.SetLayerWeight(2, 0);
        }

        this.backgroundColliderVRButtonSprite.SetIsDown(false);
    }

    void OnClickSchematic()
    {
        // In VR mode, or while the canvas group is not interactable, the click does nothing.
        if (!PlatformManager.IsMagicWindow() || !this.canvasGroup.interactable)
        {
            return;
        }

        if (this.OnClickCallback != null)
        {
            this.OnClickCallback();
            return;
        }
    }

    /// <summary>
    /// The POV Schematic is 40 units by 30, it must be scaled up if the distance 
    /// between the home plate and the pin is greater then 40 units.
    /// </summary>
    public void UpdateImageSizeBaseOnPinDistance(float pinDistance)
    {
        var schematicHalfWidth = 40f;
        // For pinDistance 85, displayDistance = 85 - (25 + 20) = 40 and the ratio is 40 / 40 = 1,
        // so x and y scale become 2. At 45 the scale stays 1, below 45 it drops under 1, and at 5
        // it reaches 0. The z scale always stays 1.
        var displayDistance = pinDistance - (25f + schematicHalfWidth / 2f);

        var displayRatio = displayDistance / schematicHalfWidth;

        transform.localScale = new Vector3(1 + displayRatio, 1 + displayRatio, 1);
    }
}

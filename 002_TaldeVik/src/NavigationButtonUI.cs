/*
 * Sets up a VR navigation button for one camera view: it looks up the sprite and label for the
 * given POV type in an inspector table, passes the click callback to the inherited vrButton, then
 * hides the arrow or turns it to face the requested direction.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class NavigationButtonUI: POVButtonUI
{
    [SerializeField]
    private ButtonData[] povImages;							//Images assigned from inspector
    [SerializeField]
    private Text buttonText;								//Text component for button
    [SerializeField]
    private Transform arrowRoot;							//Arrow image
    [SerializeField]
    private Image buttonImage;								//Button Image

    /// <summary>
    /// One inspector entry per POV type. It is serializable so the array can be edited in the
    /// inspector.
    /// </summary>
    [Serializable]
    private struct ButtonData
    {
        public POVStadiumView.POVType type;						//Type of POV Camera
        public Sprite sprite;									//Sprite to assign given Type
        public string text;                                     //Button name
    }

	//initializes Navigation Buttons for VRMode
	public void Init(POVStadiumView.POVType povType, POVStadiumView.ArrowDirection arrowDir, System.Action callback)
    {
        // The first entry whose type matches wins. If no entry matches, the sprite and text keep
        // whatever they held before.
        foreach (ButtonData povImage in povImages)
        {
            if (povImage.type == povType)
            {
                buttonImage.sprite = povImage.sprite;
                buttonText.text = povImage.text;
				break;
            }
        }

        // vrButton is not declared here, so it comes from the POVButtonUI base class.
        vrButton.Init(callback);

        //Arrow Image
        if (arrowDir == POVStadiumView.ArrowDirection.None)
            arrowRoot.gameObject.SetActive(false);
        else
        {
            arrowRoot.gameObject.SetActive(true);
            // Right maps to 90, Up to 180, Left to 270, and any other non-None direction to 0, so
            // the arrow art's unrotated pose is the 0 case.
            float angle = (arrowDir == POVStadiumView.ArrowDirection.Right) ? 90 :
                          (arrowDir == POVStadiumView.ArrowDirection.Up) ? 180 :
                          (arrowDir == POVStadiumView.ArrowDirection.Left) ? 270 : 0;
            // The arrow turns in place about its own position, around the button's forward axis.
            // The angle is added to its current rotation.
            arrowRoot.RotateAround(arrowRoot.position, transform.forward, angle);
        }
    }
}

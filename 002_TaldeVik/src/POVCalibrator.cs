/*
 * Lets a user place the pins of the current point of view by looking and swiping. When the stadium
 * view changes, one button is shown per pin and labelled with its target id, and pressing it
 * starts PlacePinCoroutine for that pin. The coroutine puts the player crosshair into dummy,
 * always-shown mode and runs two placement stages, each confirmed by a tap. It restores the
 * crosshair after a further second.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using SolveTor;

public class POVCalibrator : Coroutiner
{
    [System.Serializable]
    public class POVSelectionButton
    {
        public GameObject root;
        public Text text;
        public VRButton button;
    }

    [SerializeField] private POVSelectionButton[] povButtons;

    /// <summary>
    /// Looked up in Start and switched into dummy, always-shown mode for the duration of a
    /// placement.
    /// </summary>
    private TaldeVik.Crosshair.Crosshair playerCrosshair;

    private void Awake()
    {
        POVManager.changedStadiumView += HandleChangedStadiumView;
    }

    private void Start()
    {
        playerCrosshair = FindObjectOfType<TaldeVik.Crosshair.Crosshair>();
    }

    private void OnDestroy()
    {
        POVManager.changedStadiumView -= HandleChangedStadiumView;
    }

    private void HandleChangedStadiumView(GamePOV newPOV)
    {
        // Pins come from POVManager.Instance.currentPOV.
        GamePOVPin[] pins = POVManager.Instance.currentPOV.pins;
        for (int i = 0; i < povButtons.Length; i++)
        {
            POVSelectionButton button = povButtons[i];
            // Buttons past the number of pins are hidden, and pins beyond the number of buttons
            // get no button.
            button.root.SetActive(i < pins.Length);
            if (i < pins.Length)
            {
                // Copied into a local so each button's callback captures its own pin.
                GamePOVPin pin = pins[i];
                button.text.text = pins[i].targetPOVID;
                button.button.Init(() => { StartPersistentCoroutine(PlacePinCoroutine(pin), "Placing"); });
            }
        }
    }

    private IEnumerator PlacePinCoroutine(GamePOVPin modifiedPin)
    {
        float pinDistance = 100;

        // We're about to make the pin easier to hit, so turn on the crosshair dummy mode to prevent cursor scaling
        playerCrosshair.isDummy = true;
        playerCrosshair.SetAlwaysShow(true);
        
        // PICK THE CENTER POSITION:
        bool hasSwiped = false;
        // Stage one sets the pin position to the camera's forward direction. Stage two turns on
        // pipes and sets the pipe target the same way. Both write the current distance.
        System.Action[] placementActions = {
            () => // First let's do the center position
            {
                modifiedPin.position = Camera.main.transform.forward;
                modifiedPin.distance = (int)pinDistance;
            },
            
            // Then let's do the east position
            () => 
            {
                modifiedPin.usePipes = true;
                modifiedPin.pipeTargetPosition = Camera.main.transform.forward;
                modifiedPin.distance = (int)pinDistance;
            }};

        foreach (System.Action placement in placementActions)
        {
            // Wait for a tap or swipe
            while (true)
            {
                // The stage's action runs every frame until confirmed, so the pin tracks where the
                // user looks and the swipe-adjusted distance.
                placement();
                POVManager.Instance.ResetPOVPins();

                bool touchIsDown = false;
                bool rightSwipe = false;

                float mouseX = Input.GetAxis("Mouse X");

                // A tap counts only on a Tap release with little horizontal movement, and not
                // right after a swipe frame, so the release that ends a swipe does not confirm.
                touchIsDown = !hasSwiped && Input.GetButtonUp("Tap") && -.1f < mouseX && mouseX < .1f;

                bool leftSwipe = mouseX < -.1f;
                // Each swipe frame moves the distance by 5, so ten frames of right swipe take 100
                // to 150. The distance carries into the next stage.
                rightSwipe = .1f < mouseX;
                hasSwiped = (leftSwipe || rightSwipe) && !touchIsDown;

                // Handle the swipe actions
                if (leftSwipe)
                {
                    pinDistance -= 5f;
                }
                else if (rightSwipe)
                {
                    pinDistance += 5f;
                }

                // Handle the tap actions
                if (touchIsDown)
                {
                    // Leaves without yielding. The 0.2 s wait below then gives a gap before the
                    // next stage starts reading input.
                    break;
                }
                else
                {
                    yield return null;
                }
            }

            float endWaitTime = Time.time + .2f;
            while (Time.time < endWaitTime)
            {
                yield return null;
            }
        }
            
        // Keeps dummy mode for one more second before the crosshair is restored.
        float endTime = Time.time + 1;
        while (Time.time < endTime)
        {
            yield return null;
        }
                
        // Good, done! Return crosshair stuff to normal
        playerCrosshair.isDummy = false;
        playerCrosshair.SetAlwaysShow(false);
    }
}

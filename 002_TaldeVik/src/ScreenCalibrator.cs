/*
 * Edits the screen of the current point of view live from mouse or touch drags. Buttons choose
 * which parameter a drag changes, and toggles can mute the horizontal or vertical axis. Update
 * adds the filtered axis movement to that parameter of POVManager.Instance.currentPOV.screen, then
 * asks POVManager to refresh the screen. The export button serializes all POVs of the game
 * database to JSON and sends them by Photon RPC to every client.
 */
using UnityEngine;
using UnityEngine.UI;
using SolveTor;
using Newtonsoft.Json;

public class ScreenCalibrator : Photon.MonoBehaviour
{
    public enum ScreenCalibrationParameter
    {
        None,
        xy,
        xz,
        rotation,
        scale,
        panoSize,
        panoPosition,
        occluders,
        zoomUV,
        barrelPower,
        antiFisheyeMult
    }

    [System.Serializable]
    public class ScreenCalibratorButton
    {
        public VRButton button;
        public Text text;
        public ScreenCalibrationParameter calibrationParameter;
    }

    public enum AxisType { x, y }

    [System.Serializable]
    public class AxisToggle
    {
        public VRButton vrButton;
        public Image checkbox;
        public AxisType axisType;
        [HideInInspector]
        public bool isEnabled = true;
    }

    [SerializeField]
    private ScreenCalibratorButton[] buttons;

    [SerializeField]
    private AxisToggle[] axisToggles;

    [SerializeField]
    private VRButton exportButton;

    /// <summary>
    /// Parameter that drags change. It starts as None, which changes nothing until a button is
    /// pressed.
    /// </summary>
    private ScreenCalibrationParameter calibrationParameter;


    /// <summary>
    /// When the current run of drag input began; input must last over 0.1 s before it takes effect.
    /// </summary>
    private float touchDownTime;
    private bool touchIsDown = false;

    void Start()
    {
        foreach (ScreenCalibratorButton button in buttons)
        {
            // Each button shows its parameter's enum name and selects that parameter on click. The
            // value is copied into a local so each callback captures its own.
            button.text.text = button.calibrationParameter.ToString();
            var parameter = button.calibrationParameter;
            button.button.Init(() => { calibrationParameter = parameter; });
        }

        foreach (AxisToggle toggle in axisToggles)
        {
            var axisToggle = toggle;
            // Each toggle starts enabled; clicking flips it and shows or hides its checkbox to
            // match.
            toggle.vrButton.Init(() => { axisToggle.isEnabled = !axisToggle.isEnabled; axisToggle.checkbox.enabled = axisToggle.isEnabled; });
            toggle.isEnabled = true;
            toggle.checkbox.enabled = toggle.isEnabled;
        }

        exportButton.Init(() =>
        {
            photonView.RPC("SendJSONData", PhotonTargets.All, JsonConvert.SerializeObject(((GameDatabase)GameDataManager.instance.database).povs));
        });
    }

    void Update()
    {
        GamePOVScreen screen = POVManager.Instance.currentPOV.screen;

        // Ensure axis toggles are working as expected
        float inputX = Input.GetAxis("Mouse X");
        float inputY = Input.GetAxis("Mouse Y");

        // A disabled toggle zeroes its axis. If several toggles share an axis, any disabled one
        // zeroes it.
        foreach (AxisToggle toggle in axisToggles)
        {
            switch (toggle.axisType)
            {
                case AxisType.x:
                    inputX *= toggle.isEnabled ? 1 : 0;
                    break;
                case AxisType.y:
                    inputY *= toggle.isEnabled ? 1 : 0;
                    break;
            }
        }

        // Modify the parameters according to the current calibration state
        if (inputX != 0 || inputY != 0)
        {
            // Example: a drag starts at 5.00 s, so changes begin on the first frame after 5.10 s
            // and continue until a frame with no input resets touchIsDown.
            if (!touchIsDown)
            {
                touchDownTime = Time.time;
                touchIsDown = true;
            }
            if (Time.time - touchDownTime > .1f)
            {
                // Vector values are copied, changed and written back whole to the screen's fields.
                Vector3 screenPosition = screen.position;
                Vector3 screenRotation = screen.rotation;
                Vector3 screenScale = screen.scale;
                Vector4 panoValues = screen.shaderParams.pano;

                // Each case scales the deltas differently. Position, rotation and occluders use
                // them raw, scale halves them, pano, zoom and barrel values use a hundredth, and
                // antiFisheyeMult uses a tenth.
                switch (calibrationParameter)
                {
                    case ScreenCalibrationParameter.xy:
                        screenPosition.x += inputX;
                        screenPosition.y += inputY;
                        screen.position = screenPosition;
                        break;
                    case ScreenCalibrationParameter.xz:
                        screenPosition.x += inputX;
                        screenPosition.z += inputY;
                        screen.position = screenPosition;
                        break;
                    case ScreenCalibrationParameter.rotation:
                        screenRotation.y += inputX;
                        screenRotation.x += inputY;
                        screen.rotation = screenRotation;
                        break;
                    case ScreenCalibrationParameter.scale:
                        screenScale.x += inputX * 0.5f;
                        screenScale.y += inputY * 0.5f;
                        screen.scale = screenScale;
                        break;
                    // Moves each pano pair apart or together: an X delta of 1 raises x by 0.01 and
                    // lowers y by 0.01, and Y input does the same to z and w.
                    case ScreenCalibrationParameter.panoSize:
                        panoValues.x += inputX * .01f;
                        panoValues.y -= inputX * .01f;
                        panoValues.z += inputY * .01f;
                        panoValues.w -= inputY * .01f;
                        screen.shaderParams.pano = panoValues;
                        break;
                    // Moves both members of each pair the same way. Y input drives x and y, and X
                    // input drives z and w.
                    case ScreenCalibrationParameter.panoPosition:
                        panoValues.x += inputY * .01f;
                        panoValues.y += inputY * .01f;
                        panoValues.z += inputX * .01f;
                        panoValues.w += inputX * .01f;
                        screen.shaderParams.pano = panoValues;
                        break;
                    case ScreenCalibrationParameter.occluders:
                        screen.shaderParams.fovOffset += inputX;
                        screen.shaderParams.fovWidth += inputY;
                        break;
                    // Only vertical input affects this and the next two parameters.
                    case ScreenCalibrationParameter.zoomUV:
                        screen.shaderParams.zoomUV += inputY * .01f;
                        break;
                    case ScreenCalibrationParameter.barrelPower:
                        screen.shaderParams.barrelPower += inputY * .01f;
                        break;
                    case ScreenCalibrationParameter.antiFisheyeMult:
                        screen.shaderParams.antiFisheyeMult += inputY * .1f;
                        break;
                }
                // Runs on every frame that passes the delay, even when the parameter is None.
                POVManager.Instance.RefreshScreen();
            }
        }
        else
        {
            touchIsDown = false;
        }
    }

    [PunRPC]
    void SendJSONData(string jsonData)
    {

    }
}

/*
 * The debug tools the first scene holds and the prefabs they load: the SRDebugger start
 * (SRDebuggerInit, on its own object, which it removes once the debugger runs), the debug web
 * server (UniumComponent, on "127.0.0.1" and the port of Resources "UniumSettings"), the Console
 * Pro remote hook and the time-scale keys (0-9). The ProjectContext's SRDebuggerVRViewInstaller
 * makes "Prefabs/SRDebuggerVRView" (the hidden button that opens the options panel after three
 * quick clicks, in a debug build); SROptions' "Show FPS UI" loads "Prefabs/UI/FPSUI"; the gaze
 * buttons' radial fill loads "Prefabs/UI/Buttons/CircularGazeIndicator".
 * The older game scene "Suite" (Host/OldGameScene.cs) holds, following its camera root (free look,
 * SpectatorCameraController), the head-rotation recorder (DebugRotationRecorder, with its PhotonView; recording and
 * playback off, as the tool is switched on by hand; playback reads
 * StreamingAssets/HeadRotations.RotationData), and, inactive, the objects that POVManager's
 * calibration mode and performance switch turn on: "DebugCalibrators" (POVCalibrator with three
 * pin buttons, ScreenCalibrator with a button per screen parameter, the x / y axis toggles and
 * the export button) and "PerfHUD" (the 10 / 60 / 180-frame rates).
 */
using System.Linq;
using FlyingWormConsole3;
using SRDebugger;
using UnityEngine;
using UnityEngine.UI;

namespace TaldeVik.Host
{
    public static partial class SceneTable
    {
        static void RegisterDebugToolAssets()
        {
            var vrView = EngineLoop.NewAsset("SRDebuggerVRView");
            var canvas = vrView.AddComponent<Canvas>();
            var view = vrView.AddComponent<SRDebuggerVRView>();
            Set(view, "canvas", canvas);
            Set(view, "openButton", Child<Button>(vrView, "OpenButton"));
            EngineLoop.Assets["Prefabs/SRDebuggerVRView"] = vrView;

            var fps = EngineLoop.NewAsset("FPSUI");
            Set(fps.AddComponent<FPSDisplay>(), "text", Child<Text>(fps, "Text"));
            EngineLoop.Assets["Prefabs/UI/FPSUI"] = fps;

            var gaze = EngineLoop.NewAsset("CircularGazeIndicator");
            gaze.AddComponent<RectTransform>();
            gaze.AddComponent<Image>();
            EngineLoop.Assets["Prefabs/UI/Buttons/CircularGazeIndicator"] = gaze;
        }

        static void DebugToolsObjects()
        {
            new GameObject("SRDebugger Init").AddComponent<SRDebuggerInit>();
            var tools = new GameObject("DebugTools");
            tools.AddComponent<UniumComponent>();
            tools.AddComponent<ConsoleProRemoteServer>();
            tools.AddComponent<DebugTimeScale>();
        }

        static void SuiteDebugToolsObjects(Transform camera, POVManager povManager)
        {
            var recorder = new GameObject("DebugRotationRecorder");
            recorder.AddComponent<PhotonView>();
            var rotations = recorder.AddComponent<DebugRotationRecorder>();
            Set(rotations, "fileName", "HeadRotations");
            Set(rotations, "recordedObject", camera);
            Set(rotations, "rotatedTransform", camera);

            var calibrators = new GameObject("DebugCalibrators");
            calibrators.SetActive(false);
            var povCalibrator = calibrators.AddComponent<POVCalibrator>();
            var povButtons = new POVCalibrator.POVSelectionButton[3];
            for (int i = 0; i < povButtons.Length; i++)
            {
                var button = Child<VRButton>(calibrators, "PinButton" + i);
                povButtons[i] = new POVCalibrator.POVSelectionButton { root = button.gameObject, button = button, text = Child<Text>(button.gameObject, "Text") };
            }
            Set(povCalibrator, "povButtons", povButtons);
            calibrators.AddComponent<PhotonView>();
            var screenCalibrator = calibrators.AddComponent<ScreenCalibrator>();
            var parameters = (ScreenCalibrator.ScreenCalibrationParameter[])System.Enum.GetValues(typeof(ScreenCalibrator.ScreenCalibrationParameter));
            var screenButtons = new ScreenCalibrator.ScreenCalibratorButton[parameters.Length - 1];
            for (int i = 0; i < screenButtons.Length; i++)
            {
                var button = Child<VRButton>(calibrators, parameters[i + 1].ToString());
                screenButtons[i] = new ScreenCalibrator.ScreenCalibratorButton { button = button, text = Child<Text>(button.gameObject, "Text"), calibrationParameter = parameters[i + 1] };
            }
            Set(screenCalibrator, "buttons", screenButtons);
            Set(screenCalibrator, "axisToggles", new[] { ScreenCalibrator.AxisType.x, ScreenCalibrator.AxisType.y }.Select(axis =>
            {
                var toggle = Child<VRButton>(calibrators, "Axis" + axis);
                return new ScreenCalibrator.AxisToggle { vrButton = toggle, checkbox = Child<Image>(toggle.gameObject, "Checkbox"), axisType = axis };
            }).ToArray());
            Set(screenCalibrator, "exportButton", Child<VRButton>(calibrators, "Export"));
            Set(povManager, "debugCalibrators", calibrators);

            var perf = new GameObject("PerfHUD");
            perf.SetActive(false);
            Set(perf.AddComponent<PerfHUD>(), "perfHUDUI", new PerfHUD.PerfHUDUI
            {
                tenFrameRateText = Child<Text>(perf, "TenFrames"),
                sixtyFrameRateText = Child<Text>(perf, "SixtyFrames"),
                oneEightyFrameRateText = Child<Text>(perf, "OneEightyFrames")
            });
            Set(povManager, "perfHUD", perf);
        }
    }
}

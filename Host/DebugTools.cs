/*
 * The debug tools the first scene holds and the prefabs they load: the SRDebugger start
 * (SRDebuggerInit, on its own object, which it removes once the debugger runs), the debug web
 * server (UniumComponent, on "127.0.0.1" and the port of Resources "UniumSettings"), the Console
 * Pro remote hook and the time-scale keys (0-9). The ProjectContext's SRDebuggerVRViewInstaller
 * makes "Prefabs/SRDebuggerVRView" (the hidden button that opens the options panel after three
 * quick clicks, in a debug build); SROptions' "Show FPS UI" loads "Prefabs/UI/FPSUI"; the gaze
 * buttons' radial fill loads "Prefabs/UI/Buttons/CircularGazeIndicator".
 */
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
    }
}

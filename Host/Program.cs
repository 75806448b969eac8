/*
 * The start: does what Unity does for this code and no more. It loads the first scene from the
 * scene table (whose build makes the ProjectContext) and runs the frame loop, sixty frames a second.
 * Given "--frames N" it runs N frames as fast as it can and stops (a bounded run, e.g. for a smoke check).
 * The Unity player's own "-screen-width W" and "-screen-height H" set the screen's size.
 */
using System;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TaldeVik.Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int frames = -1;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--frames") frames = int.Parse(args[i + 1]);
                else if (args[i] == "-screen-width") UnityEngine.Screen.width = int.Parse(args[i + 1]);
                else if (args[i] == "-screen-height") UnityEngine.Screen.height = int.Parse(args[i + 1]);
            }
            SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine("[Host] Loaded scene \"" + scene.name + "\"");
            SceneTable.Start();
            var clock = Stopwatch.StartNew();
            for (long frame = 0; frames < 0 || frame < frames; frame++)
            {
                EngineLoop.Step();
                if (frames >= 0) continue;
                var wait = (frame + 1) * EngineLoop.DefaultDeltaTime * 1000 - clock.ElapsedMilliseconds;
                if (wait > 0) Thread.Sleep((int)wait);
            }
            EngineLoop.Quit();
            Console.WriteLine("[Host] Stopped in scene \"" + SceneManager.GetActiveScene().name + "\" after " + Time.frameCount + " frames");
            return 0;
        }
    }
}

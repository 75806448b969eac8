using System.IO;
using System.Reflection;
using TaldeVik.Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace TaldeVik.Tests.Tools
{
    /// <summary>The recording tools of the older game scene "Suite": the head-rotation recorder.</summary>
    public class CalibrationTests : EngineTest
    {
        [Fact]
        public void TheRecorderRecordsTheHeadRotationAndPlaysItBackInALoop()
        {
            SceneTable.Register();
            // Single player: the room is this machine's (as NetworkedSceneManager connects before "Suite").
            NetworkUtils.offlineMode = true;
            NetworkUtils.Connect("Suite");
            var file = Path.Combine(Application.streamingAssetsPath, "HeadRotations.RotationData");
            try
            {
                // On the device: recording switched on, the head turns over three frames a quarter second apart.
                SceneManager.LoadScene(SceneTable.SuiteScene);
                EngineLoop.Step(0.25f);
                var recorder = Object.FindObjectOfType<DebugRotationRecorder>();
                var head = GameObject.Find("CameraRoot").transform;
                SceneTable.Set(recorder, "isRecording", true);
                var turns = new[] { Quaternion.Euler(0f, 10f, 0f), Quaternion.Euler(0f, 40f, 0f), Quaternion.Euler(20f, 90f, 0f) };
                foreach (var turn in turns)
                {
                    head.rotation = turn;
                    EngineLoop.Step(0.25f);
                }

                // The recording the device sends to the master client (RPCRecieveRotations' bytes), saved as the playback file.
                var data = (byte[])typeof(DebugRotationRecorder).GetMethod("SerializeData", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(recorder, null);
                Assert.Equal(3 * 20, data.Length);
                File.WriteAllBytes(file, data);

                // In the editor: playback switched on in the scene; it takes the camera over from free look.
                UnityEngine.Events.UnityAction<Scene, LoadSceneMode> playing = (scene, mode) =>
                    SceneTable.Set(Object.FindObjectOfType<DebugRotationRecorder>(), "isPlaying", true);
                SceneManager.sceneLoaded += playing;
                try
                {
                    SceneManager.LoadScene(SceneTable.SuiteScene);
                    EngineLoop.Step(0.25f);
                }
                finally
                {
                    SceneManager.sceneLoaded -= playing;
                }
                var camera = GameObject.Find("CameraRoot");
                Assert.False(camera.GetComponent<MouseLook>().enabled);
                Assert.False(camera.GetComponent<SpectatorCameraController>().enabled);

                // The keys lie 0.25 s apart from 0.25 s; past the last one the curves start again from the first.
                Assert.Equal(0f, Quaternion.Angle(turns[0], camera.transform.rotation), 2);
                EngineLoop.Step(0.25f);
                Assert.Equal(0f, Quaternion.Angle(turns[1], camera.transform.rotation), 2);
                EngineLoop.Step(0.25f);
                Assert.Equal(0f, Quaternion.Angle(turns[0], camera.transform.rotation), 2);
                EngineLoop.Step(0.25f);
                Assert.Equal(0f, Quaternion.Angle(turns[1], camera.transform.rotation), 2);
            }
            finally
            {
                NetworkUtils.Disconnect();
                File.Delete(file);
            }
        }
    }
}

using System.IO;
using System.Linq;
using System.Reflection;
using TaldeVik.Backend;
using TaldeVik.Configuration;
using TaldeVik.Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace TaldeVik.Tests.MainScene
{
    /// <summary>
    /// A returning user on a tablet-sized screen, started as the Host starts, with the backend stand-in
    /// serving its data files: each test begins in scene "Taldevik" with the settings fetched.
    /// </summary>
    public abstract class MainSceneTest : EngineTest
    {
        protected readonly BackendServer Backend = new BackendServer();

        protected MainSceneTest()
        {
            typeof(ConfigurationManager).GetField("_buildConfiguration", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            EventManager.RemoveAllListeners();
            Backend.Start(BackendServer.DefaultPrefix, Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "data"));
            PlayerPrefs.SetString("CONFIGURATION_HAS_BEEN_SETUP", "true");
            PlayerPrefs.SetInt("TutorialComplete", 1);
            UnityEngine.Screen.width = 2560;
            UnityEngine.Screen.height = 1600;
            SceneTable.Start();
            Until(() => SceneManager.GetActiveScene().name == "Taldevik");
            var settings = ProjectContext.Instance.Container.Resolve<ApplicationState>().Settings;
            Until(() => settings.Value != null);
            EngineLoop.Step();
        }

        public override void Dispose()
        {
            base.Dispose();
            Backend.Dispose();
        }

        /// <summary>The main scene's container.</summary>
        protected static DiContainer Scene
        {
            get { return Object.FindObjectsOfType<SceneContext>().First().Container; }
        }

        /// <summary>Steps frames until the condition holds, for at most ten seconds (HTTP answers come in on later frames).</summary>
        protected static bool Until(System.Func<bool> condition)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (!condition())
            {
                if (clock.ElapsedMilliseconds > 10000) return false;
                EngineLoop.Step();
                System.Threading.Thread.Sleep(1);
            }
            return true;
        }
    }
}

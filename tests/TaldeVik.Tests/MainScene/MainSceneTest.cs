using System.IO;
using System.Linq;
using System.Reflection;
using TaldeVik.Backend;
using TaldeVik.Configuration;
using TaldeVik.Data;
using TaldeVik.Data.Repositories;
using TaldeVik.Environment;
using UniRx;
using Xunit;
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
            Backend.Start(BackendServer.DefaultPrefix, Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "data"));
            StartAsReturningUser();
        }

        /// <summary>Starts the app as the Host does, for a returning user on a tablet-sized screen, and waits for scene "Taldevik" with the settings.</summary>
        protected static void StartAsReturningUser()
        {
            EventManager.RemoveAllListeners();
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

        /// <summary>Opens a content of the backend (a spotlight game, a TV channel or a 360 replay) as the home does
        /// once the default environment is up: its model is built, if it has a builder, then the provider loads it.</summary>
        protected static void Open(string contentId)
        {
            // The default environment (the lounge on the 180 screen) is up first, with the content panel shown.
            Assert.True(Until(() => Scene.Resolve<CDIViewState>().IsActive.Value));
            var repository = Scene.Resolve<IContentRepository>();
            bool spotlight = false, collection = false;
            repository.FindSpotlight().Subscribe(_ => spotlight = true);
            repository.FindCollection(PaginationSpec<Content>.Create(8)).Subscribe(_ => collection = true);
            Assert.True(Until(() => spotlight && collection));
            Content content = null;
            Assert.True(Until(() =>
            {
                repository.Find(new ContentIdSpec(contentId)).Subscribe(c => content = c);
                return content != null;
            }));
            var built = content.ModelBuilder == null;
            if (!built) content.ModelBuilder.Build(content.id).Subscribe(_ => built = true);
            Assert.True(Until(() => built));
            Scene.Resolve<EnvironmentProvider>().LoadContent(contentId);
        }

        /// <summary>Steps frames until the condition holds, for at most ten seconds and 600 frames (HTTP answers come in on later frames).</summary>
        protected static bool Until(System.Func<bool> condition)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            for (var frames = 0; !condition(); frames++)
            {
                // At least 10 s of both clocks: on a loaded machine frames slow down, not the engine's time.
                if (clock.ElapsedMilliseconds > 10000 && frames > 600) return false;
                EngineLoop.Step();
                System.Threading.Thread.Sleep(1);
            }
            return true;
        }
    }
}

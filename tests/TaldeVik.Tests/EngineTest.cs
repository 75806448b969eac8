using System;
using System.Collections.Generic;
using Redux;
using Redux.Middlewares;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Zenject;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TaldeVik.Tests
{
    /// <summary>Each test starts from a fresh engine: no objects, time zero, no scenes loaded.</summary>
    public abstract class EngineTest : IDisposable
    {
        protected readonly List<string> Warnings = new List<string>();
        readonly Application.LogCallback logHandler;

        static EngineTest()
        {
            var persistent = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "TaldeVik.Tests." + System.Diagnostics.Process.GetCurrentProcess().Id);
            System.Environment.SetEnvironmentVariable("TALDEVIK_PERSISTENT", persistent);
        }

        protected EngineTest()
        {
            EngineLoop.Reset();
            PlayerPrefs.DeleteAll();
            EngineLoop.Scenes.Clear();
            logHandler = (text, stack, type) =>
            {
                if (type != LogType.Log) Warnings.Add(type + ": " + text);
            };
            Application.logMessageReceived += logHandler;
        }

        public virtual void Dispose()
        {
            Application.logMessageReceived -= logHandler;
            EngineLoop.Reset();
        }

        /// <summary>Loads a scene built by the given code, as the Host's scene table does, and runs its first frame.</summary>
        protected static void LoadScene(string name, System.Action build)
        {
            EngineLoop.Scenes[name] = build;
            SceneManager.LoadScene(name);
            EngineLoop.Step();
        }

        /// <summary>A scene whose SceneContext runs the given installers; returns its container.</summary>
        protected static DiContainer LoadContextScene(IEnumerable<ScriptableObjectInstaller> assets, params Type[] monoInstallers)
        {
            SceneContext context = null;
            LoadScene("ContextScene", () =>
            {
                context = new GameObject("SceneContext").AddComponent<SceneContext>();
                context.ScriptableObjectInstallers = assets;
                var installers = new List<MonoInstaller>();
                foreach (var t in monoInstallers) installers.Add((MonoInstaller)context.gameObject.AddComponent(t));
                context.Installers = installers;
            });
            return context.Container;
        }

        /// <summary>A ReduxStoreInstaller asset whose serialized settings list the given middlewares.</summary>
        protected static ReduxStoreInstaller StoreInstaller(params MiddlewareNames[] middlewares)
        {
            var installer = ScriptableObject.CreateInstance<ReduxStoreInstaller>();
            var names = middlewares.Length == 0 ? "" : "\"" + string.Join("\",\"", middlewares) + "\"";
            JsonUtility.FromJsonOverwrite("{\"settings\":{\"middlewares\":[" + names + "]},\"stateInstallers\":[]}", installer);
            return installer;
        }
    }
}

// The engine's part that the Host and the tests drive (not a Unity API): the frame loop that sends
// MonoBehaviour messages in Unity's order, steps coroutines and the UniRx main-thread queue,
// carries out Destroy and scene loads, and the scene table that SceneManager.LoadScene asks;
// Pause and Quit send the application's pause and quit messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<KeyValuePair<float, Object>> pendingDestroys = new List<KeyValuePair<float, Object>>();
        static readonly Dictionary<string, MethodInfo> messageCache = new Dictionary<string, MethodInfo>();

        /// <summary>Scene name to the code that builds that scene's objects (the Host's scene table).</summary>
        public static readonly Dictionary<string, System.Action> Scenes = new Dictionary<string, System.Action>();

        /// <summary>Assets the Host registers by Resources path (prefabs and the like), found by Resources.Load.</summary>
        public static readonly Dictionary<string, Object> Assets = new Dictionary<string, Object>();

        /// <summary>Ticks run on the main thread once a frame after Update (UniRx's queue hooks in here).</summary>
        public static event System.Action AfterUpdate;

        internal static bool Loading;
        internal static int NewObjectScene = SceneManager.FirstSceneHandle;
        internal static bool InFrame;

        public static float DefaultDeltaTime = 1f / 60f;

        /// <summary>Destroys every object and clears time, scenes and queues, as at the engine's start.</summary>
        public static void Reset()
        {
            foreach (var go in objects.ToList()) go.DestroyNow();
            objects.Clear();
            behaviours.Clear();
            pendingDestroys.Clear();
            Time.Reset();
            SceneManager.Reset();
            NewObjectScene = SceneManager.FirstSceneHandle;
            Loading = false;
            InFrame = false;
            quitSent = false;
            ResetHooks?.Invoke();
        }

        /// <summary>Stand-in modules (UniRx, PlayerPrefs, …) clear their own state here.</summary>
        public static event System.Action ResetHooks;

        /// <summary>Makes a GameObject that lives in no scene, as a prefab asset does: it gets no messages.</summary>
        public static GameObject NewAsset(string name)
        {
            var previous = NewObjectScene;
            NewObjectScene = 0;
            try { return new GameObject(name); }
            finally { NewObjectScene = previous; }
        }

        /// <summary>Runs one frame.</summary>
        public static void Step()
        {
            Step(DefaultDeltaTime);
        }

        public static void Step(float deltaTime)
        {
            Time.Advance(deltaTime);
            InFrame = true;
            try
            {
                SceneManager.ProcessPendingLoads();
                foreach (var b in Live().Where(b => !b.started).ToList())
                {
                    if (!IsLive(b) || b.started) continue;
                    b.started = true;
                    SendMessage(b, "Start");
                }
                foreach (var b in Live().Where(b => b.started).ToList())
                {
                    if (IsLive(b)) SendMessage(b, "Update");
                }
                var after = AfterUpdate;
                if (after != null) after();
                foreach (var b in behaviours.ToList())
                {
                    foreach (var co in b.coroutines.Concat(b.invokes).ToList()) co.Step();
                }
                foreach (var b in Live().Where(b => b.started).ToList())
                {
                    if (IsLive(b)) SendMessage(b, "LateUpdate");
                }
            }
            finally
            {
                InFrame = false;
            }
            ProcessDestroys();
            if (Application.QuitRequested) Quit();
        }

        /// <summary>Sends OnApplicationPause(paused) to every live MonoBehaviour, as the player does when
        /// the app goes to the background (true) and comes back (false).</summary>
        public static void Pause(bool paused)
        {
            foreach (var b in Live().ToList())
            {
                if (IsLive(b)) SendMessage(b, "OnApplicationPause", paused);
            }
        }

        /// <summary>Sends OnApplicationQuit to every live MonoBehaviour, once, as the player does before it
        /// closes (after the frame in which Application.Quit was called, or when the Host stops).</summary>
        public static void Quit()
        {
            if (quitSent) return;
            quitSent = true;
            foreach (var b in Live().ToList())
            {
                if (IsLive(b)) SendMessage(b, "OnApplicationQuit");
            }
        }

        static bool quitSent;

        /// <summary>Runs frames until the given seconds of game time have passed.</summary>
        public static void Run(float seconds)
        {
            var end = Time.time + seconds;
            while (Time.time < end - 1e-5f) Step();
        }

        /// <summary>Runs at most maxFrames frames, stopping early once the condition holds.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                Step();
            }
            return condition();
        }

        internal static IEnumerable<GameObject> SceneObjects()
        {
            return objects.Where(g => g.InLoadedScene && !g.destroyed).ToList();
        }

        internal static IEnumerable<GameObject> AllObjects()
        {
            return objects.Where(g => !g.destroyed).ToList();
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
        }

        internal static void Unregister(GameObject go)
        {
            objects.Remove(go);
        }

        internal static void AddBehaviour(MonoBehaviour b)
        {
            behaviours.Add(b);
        }

        internal static void Disable(Behaviour b)
        {
            if (!b.enableNotified) return;
            b.enableNotified = false;
            SendMessage(b, "OnDisable");
        }

        internal static void Retire(Behaviour b)
        {
            if (b.retired) return;
            b.retired = true;
            Disable(b);
            var mb = b as MonoBehaviour;
            if (mb != null)
            {
                foreach (var co in mb.coroutines.Concat(mb.invokes).ToList()) co.Stop();
                behaviours.Remove(mb);
            }
            if (b.awoken) SendMessage(b, "OnDestroy");
        }

        static IEnumerable<MonoBehaviour> Live()
        {
            return behaviours.Where(IsLive).OrderBy(ExecutionOrder);
        }

        static bool IsLive(Behaviour b)
        {
            return !b.destroyed && b.enabledField && b.awoken && b.gameObjectField.InLoadedScene && b.gameObjectField.activeInHierarchy;
        }

        static int ExecutionOrder(Behaviour b)
        {
            var attr = (DefaultExecutionOrder)Attribute.GetCustomAttribute(b.GetType(), typeof(DefaultExecutionOrder), true);
            return attr == null ? 0 : attr.order;
        }

        internal static void RefreshActivation(GameObject root)
        {
            var all = root.SelfAndDescendants(true).SelectMany(g => g.components.OfType<Behaviour>()).ToList();
            foreach (var b in all.OrderBy(ExecutionOrder)) RefreshBehaviour(b);
        }

        internal static void RefreshBehaviour(Behaviour b)
        {
            if (b == null || b.destroyed || b.retired || Loading) return;
            var go = b.gameObjectField;
            bool live = go.InLoadedScene && go.activeInHierarchy;
            if (live && !b.awoken)
            {
                b.awoken = true;
                SendMessage(b, "Awake");
                if (b.destroyed) return;
            }
            bool enabled = live && b.enabledField;
            if (enabled && !b.enableNotified)
            {
                b.enableNotified = true;
                SendMessage(b, "OnEnable");
            }
            else if (!enabled && b.enableNotified)
            {
                b.enableNotified = false;
                SendMessage(b, "OnDisable");
                if (!live)
                {
                    var mb = b as MonoBehaviour;
                    if (mb != null) foreach (var co in mb.coroutines.ToList()) co.Stop();
                }
            }
        }

        /// <summary>Wakes every object of a scene just built, lowest execution order first.</summary>
        internal static void AwakeScene(int handle)
        {
            var all = objects.Where(g => g.sceneHandle == handle && g.transform.parent == null).ToList()
                .SelectMany(g => g.SelfAndDescendants(true)).SelectMany(g => g.components.OfType<Behaviour>()).ToList();
            foreach (var b in all.OrderBy(ExecutionOrder)) RefreshBehaviour(b);
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            pendingDestroys.Add(new KeyValuePair<float, Object>(Time.time + delay, obj));
            if (!InFrame && delay <= 0f) ProcessDestroys();
        }

        static void ProcessDestroys()
        {
            var due = pendingDestroys.Where(p => p.Key <= Time.time).ToList();
            foreach (var p in due)
            {
                pendingDestroys.Remove(p);
                p.Value.DestroyNow();
            }
        }

        internal static MethodInfo FindMessage(Type type, string name, int argCount)
        {
            var key = type.FullName + "." + name + "/" + argCount;
            MethodInfo m;
            if (messageCache.TryGetValue(key, out m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argCount && !x.IsGenericMethodDefinition);
            }
            messageCache[key] = m;
            return m;
        }

        internal static void SendMessage(object target, string name, params object[] args)
        {
            var m = FindMessage(target.GetType(), name, args.Length);
            if (m == null) return;
            try
            {
                var routine = m.Invoke(target, args) as IEnumerator;
                var mb = target as MonoBehaviour;
                if (routine != null && mb != null) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }
    }
}

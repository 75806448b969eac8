// Stand-in for UnityEngine.SceneManagement: scenes are handles; LoadScene finishes on the next
// frame by unloading the current scene's objects and running the scene table's builder
// (EngineLoop.Scenes) for the new one, then waking its objects.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        readonly int handleField;

        internal Scene(int handle)
        {
            handleField = handle;
        }

        public int handle { get { return handleField; } }
        public string name { get { return SceneManager.NameOf(handleField); } }
        public string path { get { return name; } }

        public GameObject[] GetRootGameObjects()
        {
            var h = handleField;
            return EngineLoop.SceneObjects().Where(g => g.sceneHandle == h && g.transform.parent == null).ToArray();
        }

        public static bool operator ==(Scene a, Scene b) { return a.handleField == b.handleField; }
        public static bool operator !=(Scene a, Scene b) { return a.handleField != b.handleField; }
        public override bool Equals(object o) { return o is Scene && ((Scene)o).handleField == handleField; }
        public override int GetHashCode() { return handleField; }
    }

    public static class SceneManager
    {
        internal const int FirstSceneHandle = 1;
        internal const int DontDestroyOnLoadHandle = -1;
        static readonly Dictionary<int, string> loaded = new Dictionary<int, string>();
        static readonly List<KeyValuePair<string, LoadSceneMode>> pending = new List<KeyValuePair<string, LoadSceneMode>>();
        static readonly List<AsyncOperation> pendingOps = new List<AsyncOperation>();
        static int activeHandle = FirstSceneHandle;
        static int nextHandle = FirstSceneHandle + 1;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;

        static SceneManager()
        {
            Reset();
        }

        internal static void Reset()
        {
            loaded.Clear();
            loaded[FirstSceneHandle] = "";
            loaded[DontDestroyOnLoadHandle] = "DontDestroyOnLoad";
            pending.Clear();
            pendingOps.Clear();
            activeHandle = FirstSceneHandle;
            nextHandle = FirstSceneHandle + 1;
        }

        internal static string NameOf(int handle)
        {
            string n;
            return loaded.TryGetValue(handle, out n) ? n : null;
        }


        public static Scene GetActiveScene()
        {
            return new Scene(activeHandle);
        }

        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (!EngineLoop.Scenes.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            pending.Add(new KeyValuePair<string, LoadSceneMode>(sceneName, mode));
            pendingOps.Add(null);
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            LoadScene(EngineLoop.Scenes.Keys.ElementAt(sceneBuildIndex));
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return LoadSceneAsync(sceneName, LoadSceneMode.Single);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            LoadScene(sceneName, mode);
            if (pendingOps.Count > 0) pendingOps[pendingOps.Count - 1] = op;
            return op;
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            return LoadSceneAsync(EngineLoop.Scenes.Keys.ElementAt(sceneBuildIndex));
        }

        internal static void ProcessPendingLoads()
        {
            while (pending.Count > 0)
            {
                var request = pending[0];
                var op = pendingOps[0];
                pending.RemoveAt(0);
                pendingOps.RemoveAt(0);
                if (request.Value == LoadSceneMode.Single)
                {
                    foreach (var h in loaded.Keys.Where(h => h > 0).ToList()) Unload(h);
                }
                var handle = nextHandle++;
                loaded[handle] = request.Key;
                var previous = EngineLoop.NewObjectScene;
                EngineLoop.NewObjectScene = handle;
                EngineLoop.Loading = true;
                try
                {
                    EngineLoop.Scenes[request.Key]();
                }
                finally
                {
                    EngineLoop.Loading = false;
                }
                if (request.Value == LoadSceneMode.Single)
                {
                    activeHandle = handle;
                }
                else
                {
                    EngineLoop.NewObjectScene = previous;
                }
                EngineLoop.AwakeScene(handle);
                var handler = sceneLoaded;
                if (handler != null) handler(new Scene(handle), request.Value);
                // The older message: OnLevelWasLoaded(build index) to every object, after the load.
                var buildIndex = EngineLoop.Scenes.Keys.ToList().IndexOf(request.Key);
                foreach (var b in Object.FindObjectsOfType<MonoBehaviour>()) EngineLoop.SendMessage(b, "OnLevelWasLoaded", buildIndex);
                if (op != null) op.Complete();
            }
        }

        static void Unload(int handle)
        {
            foreach (var go in EngineLoop.SceneObjects().Where(g => g.sceneHandle == handle && g.transform.parent == null).ToList())
            {
                go.DestroyNow();
            }
            loaded.Remove(handle);
            var handler = sceneUnloaded;
            if (handler != null) handler(new Scene(handle));
        }
    }
}

// Stand-in for UnityEngine.GameObject: components, active state, hierarchy, scene membership and
// tags; activation sends Awake/OnEnable/OnDisable as Unity does.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfField = true;
        internal int sceneHandle;
        Transform transformField;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, (Transform)null)
        {
        }

        public GameObject(string name, params Type[] types) : this(name, (Transform)null)
        {
            foreach (var t in types) AddComponent(t);
        }

        internal GameObject(string name, Transform parent)
        {
            this.name = name;
            sceneHandle = parent != null ? parent.gameObject.sceneHandle : EngineLoop.NewObjectScene;
            transformField = new Transform();
            Attach(transformField, false);
            if (parent != null) transformField.SetParentRaw(parent);
            EngineLoop.Register(this);
        }

        public Transform transform
        {
            get { return transformField; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        public bool activeSelf
        {
            get { return activeSelfField; }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (var t = transformField; t != null; t = t.parent)
                {
                    if (!t.gameObject.activeSelfField) return false;
                }
                return !destroyed;
            }
        }

        public Scene scene
        {
            get { return new Scene(sceneHandle); }
        }

        internal bool InLoadedScene
        {
            get { return sceneHandle != 0; }
        }

        internal void MoveToScene(int handle)
        {
            sceneHandle = handle;
            foreach (Transform child in transform) child.gameObject.MoveToScene(handle);
        }

        public void SetActive(bool value)
        {
            if (activeSelfField == value) return;
            activeSelfField = value;
            EngineLoop.RefreshActivation(this);
        }

        public bool CompareTag(string t)
        {
            return tag == t;
        }

        internal void Attach(Component c, bool notify)
        {
            c.gameObjectField = this;
            components.Add(c);
            var mb = c as MonoBehaviour;
            if (mb != null) EngineLoop.AddBehaviour(mb);
            if (notify) EngineLoop.RefreshBehaviour(c as Behaviour);
        }

        internal void ReplaceTransform(Transform t)
        {
            var old = transformField;
            t.gameObjectField = this;
            t.TakeOver(old);
            components[components.IndexOf(old)] = t;
            transformField = t;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (var needed in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (needed != null && GetComponent(needed) == null) AddComponent(needed);
                }
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type != typeof(Transform) && !(transformField.GetType() == type)) ReplaceTransform((Transform)Activator.CreateInstance(type, true));
                return transformField;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c, true);
            return c;
        }

        public T GetComponent<T>()
        {
            var c = components.FirstOrDefault(x => x is T && !x.destroyed);
            return c == null ? default(T) : (T)(object)c;
        }

        public Component GetComponent(Type type)
        {
            return components.FirstOrDefault(x => type.IsInstanceOfType(x) && !x.destroyed);
        }

        public T[] GetComponents<T>()
        {
            return components.Where(x => x is T && !x.destroyed).Cast<T>().ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponents<T>());
        }

        public Component[] GetComponents(Type type)
        {
            return components.Where(x => type.IsInstanceOfType(x) && !x.destroyed).ToArray();
        }

        internal IEnumerable<GameObject> SelfAndDescendants(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (Transform child in transform.ToList())
            {
                foreach (var d in child.gameObject.SelfAndDescendants(includeInactive)) yield return d;
            }
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public Component GetComponentInChildren(Type type)
        {
            return SelfAndDescendants(false).Select(g => g.GetComponent(type)).FirstOrDefault(c => c != null);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return SelfAndDescendants(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponentsInChildren<T>(includeInactive));
        }

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            for (var t = transform; t != null; t = t.parent) list.AddRange(t.gameObject.GetComponents<T>());
            return list.ToArray();
        }

        public void SendMessage(string methodName)
        {
            foreach (var c in components.ToList()) EngineLoop.SendMessage(c, methodName);
        }

        public void SendMessage(string methodName, object value)
        {
            foreach (var c in components.ToList()) EngineLoop.SendMessage(c, methodName, value);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            SendMessage(methodName, value);
        }

        public void BroadcastMessage(string methodName)
        {
            foreach (var go in SelfAndDescendants(false).ToList()) go.SendMessage(methodName);
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                var root = EngineLoop.SceneObjects().FirstOrDefault(g => g.transform.parent == null && g.name == parts[0] && g.activeInHierarchy);
                var found = root == null ? null : root.transform.Find(parts[1]);
                return found != null && found.gameObject.activeInHierarchy ? found.gameObject : null;
            }
            return EngineLoop.SceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return EngineLoop.SceneObjects().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return EngineLoop.SceneObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            // As the engine: OnDisable, then OnDestroy, for every behaviour under the object while all components are still there.
            var all = SelfAndDescendants(true).SelectMany(g => g.components.OfType<Behaviour>()).ToList();
            foreach (var b in all) EngineLoop.Disable(b);
            foreach (var b in all) EngineLoop.Retire(b);
            foreach (Transform child in transform.ToList()) child.gameObject.DestroyNow();
            foreach (var c in components.ToList()) c.DestroyNow();
            if (transform.parent != null) transform.SetParentRaw(null);
            EngineLoop.Unregister(this);
            base.DestroyNow();
        }
    }

    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }
}

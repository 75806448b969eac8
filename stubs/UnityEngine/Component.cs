// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: access to the owner object,
// enabled state, coroutines and Invoke; EngineLoop sends the messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject gameObjectField;

        public GameObject gameObject
        {
            get { return gameObjectField; }
        }

        public Transform transform
        {
            get { return gameObjectField.transform; }
        }

        public new string name
        {
            get { return gameObjectField.name; }
            set { gameObjectField.name = value; }
        }

        public string tag
        {
            get { return gameObjectField.tag; }
            set { gameObjectField.tag = value; }
        }

        public bool CompareTag(string t)
        {
            return gameObjectField.CompareTag(t);
        }

        public T GetComponent<T>()
        {
            if (destroyed) throw new MissingReferenceException("The object of type '" + GetType().Name + "' has been destroyed but you are still trying to access it.");
            return gameObjectField.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return gameObjectField.GetComponent(type);
        }

        public T[] GetComponents<T>()
        {
            return gameObjectField.GetComponents<T>();
        }

        public void GetComponents<T>(List<T> results)
        {
            gameObjectField.GetComponents(results);
        }

        public T GetComponentInChildren<T>()
        {
            return gameObjectField.GetComponentInChildren<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return gameObjectField.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return gameObjectField.GetComponentsInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return gameObjectField.GetComponentsInChildren<T>(includeInactive);
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            gameObjectField.GetComponentsInChildren(includeInactive, results);
        }

        public T GetComponentInParent<T>()
        {
            return gameObjectField.GetComponentInParent<T>();
        }

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            return gameObjectField.GetComponentsInParent<T>(includeInactive);
        }

        public void SendMessage(string methodName)
        {
            gameObjectField.SendMessage(methodName);
        }

        public void SendMessage(string methodName, object value)
        {
            gameObjectField.SendMessage(methodName, value);
        }

        public void BroadcastMessage(string methodName)
        {
            gameObjectField.BroadcastMessage(methodName);
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            var b = this as Behaviour;
            if (b != null) EngineLoop.Retire(b);
            if (gameObjectField != null) gameObjectField.components.Remove(this);
            base.DestroyNow();
        }
    }

    public class Behaviour : Component
    {
        [NonSerialized] internal bool enabledField = true;
        [NonSerialized] internal bool awoken, started, enableNotified, retired;

        public bool enabled
        {
            get { return enabledField; }
            set
            {
                if (enabledField == value) return;
                enabledField = value;
                EngineLoop.RefreshBehaviour(this);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return enabledField && gameObjectField != null && gameObjectField.activeInHierarchy; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal readonly List<Coroutine> coroutines = new List<Coroutine>();
        [NonSerialized] internal readonly List<Coroutine> invokes = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!isActiveAndEnabled && !(gameObjectField != null && gameObjectField.activeInHierarchy))
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return new Coroutine(this, null);
            }
            var co = new Coroutine(this, routine);
            coroutines.Add(co);
            co.Step();
            return co;
        }

        public Coroutine StartCoroutine(string methodName)
        {
            var m = EngineLoop.FindMessage(GetType(), methodName, 0);
            return StartCoroutine((IEnumerator)m.Invoke(this, null));
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = EngineLoop.FindMessage(GetType(), methodName, 1);
            return StartCoroutine((IEnumerator)m.Invoke(this, new[] { value }));
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.Stop();
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var co in coroutines.Where(c => c.Started(routine)).ToList()) co.Stop();
        }

        public void StopCoroutine(string methodName)
        {
            foreach (var co in coroutines.Where(c => c.MethodName == methodName).ToList()) co.Stop();
        }

        public void StopAllCoroutines()
        {
            foreach (var co in coroutines.ToList()) co.Stop();
        }

        public void Invoke(string methodName, float time)
        {
            InvokeRepeating(methodName, time, -1f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            var co = new Coroutine(this, InvokeRoutine(methodName, time, repeatRate)) { MethodName = methodName };
            invokes.Add(co);
            co.Step();
        }

        IEnumerator InvokeRoutine(string methodName, float time, float repeatRate)
        {
            yield return new WaitForSeconds(time);
            while (true)
            {
                EngineLoop.SendMessage(this, methodName);
                if (repeatRate < 0f) yield break;
                yield return new WaitForSeconds(repeatRate);
            }
        }

        public void CancelInvoke()
        {
            foreach (var co in invokes.ToList()) co.Stop();
        }

        public void CancelInvoke(string methodName)
        {
            foreach (var co in invokes.Where(c => c.MethodName == methodName).ToList()) co.Stop();
        }

        public bool IsInvoking(string methodName)
        {
            return invokes.Any(c => c.MethodName == methodName && !c.Done);
        }

        public bool IsInvoking()
        {
            return invokes.Any(c => !c.Done);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }

    /// <summary>Thrown, as by the engine, when a destroyed component is still used.</summary>
    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message)
        {
        }
    }
}

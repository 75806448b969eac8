// Stand-in for the Unity editor's UnityEventTools: wires a persistent call into an event, as the
// Inspector does in a scene or prefab file (the Host's scene table builds those files' objects).
using UnityEngine.Events;

namespace UnityEditor.Events
{
    public static class UnityEventTools
    {
        public static void AddPersistentListener(UnityEvent unityEvent, UnityAction call)
        {
            unityEvent.AddPersistentCall((UnityEngine.Object)call.Target, call.Method.Name);
        }

        public static void AddPersistentListener<T0>(UnityEvent<T0> unityEvent, UnityAction<T0> call)
        {
            unityEvent.AddPersistentCall((UnityEngine.Object)call.Target, call.Method.Name);
        }
    }
}

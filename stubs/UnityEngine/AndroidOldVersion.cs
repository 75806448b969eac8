// Stand-in for the Java side of the Android plug-ins the older player and sign-in use: no Java VM
// here, so each Java object made is recorded (its class and constructor arguments, in the order
// made; not Unity's, for the engine's side to read). A class with a stand-in of its own
// (JavaClasses) gets one: Call and the raw JNI calls (through the object's handle and the method
// id of its name) reach it. android.os.Build's SERIAL is this machine's fixed device id.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Not Unity's: the Java side of one object (what its methods do).</summary>
    public interface IJavaObjectStandIn
    {
        bool Invoke(string methodName, object[] args, out object result);
    }

    /// <summary>Not Unity's: the Java classes that have a stand-in, by class name.</summary>
    public static class JavaClasses
    {
        public static readonly Dictionary<string, Func<object[], IJavaObjectStandIn>> StandIns = new Dictionary<string, Func<object[], IJavaObjectStandIn>>
        {
            { LLPlayerStandIn.LLPlayer.ClassName, args => new LLPlayerStandIn.LLPlayer(args) }
        };
    }

    public partial class AndroidJavaObject
    {
        static readonly List<AndroidJavaObject> made = new List<AndroidJavaObject>();
        static readonly List<string> methodNames = new List<string> { "" };

        static AndroidJavaObject()
        {
            EngineLoop.ResetHooks += () => made.Clear();
        }

        /// <summary>Not Unity's: the Java objects made since the engine started, oldest first.</summary>
        public static IList<AndroidJavaObject> Made { get { return made.AsReadOnly(); } }

        public string ClassName { get; private set; }

        public object[] Arguments { get; private set; }

        /// <summary>Not Unity's: the Java side of this object, when its class has a stand-in.</summary>
        public IJavaObjectStandIn StandIn { get; private set; }

        IntPtr Handle { get; set; }

        void Record(string className, object[] args)
        {
            ClassName = className;
            Arguments = args ?? new object[0];
            Func<object[], IJavaObjectStandIn> create;
            if (className != null && JavaClasses.StandIns.TryGetValue(className, out create))
            {
                StandIn = create(Arguments);
            }
            made.Add(this);
            Handle = new IntPtr(made.Count);
        }

        bool TryInvoke(string methodName, object[] args, out object result)
        {
            result = null;
            return StandIn != null && StandIn.Invoke(methodName, args ?? new object[0], out result);
        }

        internal static IntPtr MethodId(string name)
        {
            var index = methodNames.IndexOf(name);
            if (index < 0)
            {
                methodNames.Add(name);
                index = methodNames.Count - 1;
            }
            return new IntPtr(index);
        }

        internal static void InvokeByHandle(IntPtr handle, IntPtr methodId, jvalue[] args)
        {
            var index = handle.ToInt32() - 1;
            var method = methodId.ToInt32();
            if (index < 0 || index >= made.Count || method <= 0 || method >= methodNames.Count)
            {
                return;
            }
            var values = new object[args == null ? 0 : args.Length];
            for (int i = 0; i < values.Length; i++) values[i] = args[i].j;
            object result;
            made[index].TryInvoke(methodNames[method], values, out result);
        }

        bool TryDeviceStatic<T>(string fieldName, out T value)
        {
            value = default(T);
            if (ClassName == "android.os.Build" && fieldName == "SERIAL" && typeof(T) == typeof(string))
            {
                value = (T)(object)SystemInfo.deviceUniqueIdentifier;
                return true;
            }
            return false;
        }
    }
}

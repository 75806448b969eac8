// Stand-ins for the device facts and inputs: Screen (a phone screen unless the Host sets other
// values), Input with no button or touch down and no key held (a key press is given by the Host
// or a test through Input.PressKey), SystemInfo, and AndroidJNIHelper and
// AndroidJavaObject/Class, which answer defaults since there is no Java VM here (a Java object
// asked for is a new blank stand-in, so calls chained on it do nothing rather than throw).
using System;

namespace UnityEngine
{
    public static partial class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static float dpi { get; set; } = 400f;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;

        static Screen()
        {
            EngineLoop.ResetHooks += () =>
            {
                width = 1920;
                height = 1080;
                dpi = 400f;
                sleepTimeout = SleepTimeout.SystemSetting;
                orientation = ScreenOrientation.LandscapeLeft;
            };
        }
    }

    public enum ScreenOrientation
    {
        Unknown = 0,
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4,
        AutoRotation = 5
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public enum KeyCode
    {
        None = 0,
        B = 98,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        R = 114
    }

    public enum DeviceOrientation
    {
        Unknown,
        Portrait,
        PortraitUpsideDown,
        LandscapeLeft,
        LandscapeRight,
        FaceUp,
        FaceDown
    }

    public static partial class Input
    {
        public static DeviceOrientation deviceOrientation { get; set; } = DeviceOrientation.LandscapeLeft;

        static Input()
        {
            EngineLoop.ResetHooks += () =>
            {
                deviceOrientation = DeviceOrientation.LandscapeLeft;
                pressedAtFrame.Clear();
                axes.Clear();
                buttonUpAtFrame.Clear();
                gyro.rotationRateUnbiased = Vector3.zero;
            };
        }

        public static Gyroscope gyro { get; } = new Gyroscope();

        public static int touchCount { get { return 0; } }
        public static Vector3 mousePosition { get { return Vector3.zero; } }
        public static bool GetKey(KeyCode key) { return false; }

        static readonly System.Collections.Generic.Dictionary<KeyCode, int> pressedAtFrame = new System.Collections.Generic.Dictionary<KeyCode, int>();

        /// <summary>Not Unity's: the engine's side (the Host, a test) presses a key; GetKeyDown is true for
        /// it during the next frame only.</summary>
        public static void PressKey(KeyCode key)
        {
            pressedAtFrame[key] = Time.frameCount + 1;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            int frame;
            return pressedAtFrame.TryGetValue(key, out frame) && frame == Time.frameCount;
        }
        public static bool GetKeyUp(KeyCode key) { return false; }
        public static bool GetMouseButton(int button) { return false; }
        public static bool GetMouseButtonDown(int button) { return false; }
        static readonly System.Collections.Generic.Dictionary<string, float> axes = new System.Collections.Generic.Dictionary<string, float>();
        static readonly System.Collections.Generic.Dictionary<string, int> buttonUpAtFrame = new System.Collections.Generic.Dictionary<string, int>();

        /// <summary>Not Unity's: the engine's side moves a virtual axis ("Mouse X"); it keeps the value until set again.</summary>
        public static void SetAxis(string axisName, float value)
        {
            axes[axisName] = value;
        }

        /// <summary>Not Unity's: the engine's side releases a virtual button ("Tap"); GetButtonUp is true for
        /// it during the next frame only.</summary>
        public static void ReleaseButton(string buttonName)
        {
            buttonUpAtFrame[buttonName] = Time.frameCount + 1;
        }

        public static bool GetButtonUp(string buttonName)
        {
            int frame;
            return buttonUpAtFrame.TryGetValue(buttonName, out frame) && frame == Time.frameCount;
        }

        public static float GetAxis(string axisName)
        {
            float value;
            return axes.TryGetValue(axisName, out value) ? value : 0f;
        }
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return "TaldeVik Host"; } }

        /// <summary>A fixed id for this machine (a hash of its name), as a device's id is fixed.</summary>
        public static string deviceUniqueIdentifier
        {
            get { return ((uint)Environment.MachineName.GetHashCode()).ToString("x8") + new string('0', 24); }
        }
    }

    public static class AndroidJNIHelper
    {
        public static bool debug { get; set; }
    }

    /// <summary>A Java interface implemented in C#; with no Java VM here, Java never calls it.</summary>
    public class AndroidJavaProxy
    {
        public AndroidJavaProxy(string javaInterface)
        {
        }
    }

    public partial class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args)
        {
            Record(className, args);
        }

        public void Call(string methodName, params object[] args)
        {
            object result;
            TryInvoke(methodName, args, out result);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            object result;
            if (TryInvoke(methodName, args, out result) && result is T) return (T)result;
            return Blank<T>();
        }

        public IntPtr GetRawClass()
        {
            return IntPtr.Zero;
        }

        public IntPtr GetRawObject()
        {
            return Handle;
        }

        public T GetStatic<T>(string fieldName)
        {
            T value;
            if (TryDeviceStatic(fieldName, out value)) return value;
            return Blank<T>();
        }

        internal static T Blank<T>()
        {
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject("java.lang.Object") : default(T);
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return Blank<T>();
        }

        public void CallStatic(string methodName, params object[] args)
        {
        }
    }

    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Explicit)]
    public struct jvalue
    {
        [System.Runtime.InteropServices.FieldOffset(0)] public bool z;
        [System.Runtime.InteropServices.FieldOffset(0)] public int i;
        [System.Runtime.InteropServices.FieldOffset(0)] public long j;
        [System.Runtime.InteropServices.FieldOffset(0)] public IntPtr l;
    }

    /// <summary>No Java VM here: method lookups find nothing and calls do nothing.</summary>
    public static class AndroidJNI
    {
        public static IntPtr GetMethodID(IntPtr clazz, string name, string sig)
        {
            return AndroidJavaObject.MethodId(name);
        }

        public static void CallVoidMethod(IntPtr obj, IntPtr methodID, jvalue[] args)
        {
            AndroidJavaObject.InvokeByHandle(obj, methodID, args);
        }
    }
}

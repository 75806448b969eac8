// Stand-ins for UnityEngine.XR: XRSettings keeps whether XR is on and which device is loaded
// (LoadDeviceByName loads at once); InputTracking has no tracking to recenter.
namespace UnityEngine.XR
{
    public static class XRSettings
    {
        public static bool enabled { get; set; }
        public static string loadedDeviceName { get; private set; } = "";

        static XRSettings()
        {
            EngineLoop.ResetHooks += () =>
            {
                enabled = false;
                loadedDeviceName = "";
            };
        }

        public static void LoadDeviceByName(string deviceName)
        {
            loadedDeviceName = deviceName ?? "";
        }
    }

    public static class InputTracking
    {
        public static void Recenter()
        {
        }

        /// <summary>No headset: every node rests at the origin, looking ahead.</summary>
        public static Vector3 GetLocalPosition(XRNode node)
        {
            return Vector3.zero;
        }

        public static Quaternion GetLocalRotation(XRNode node)
        {
            return Quaternion.identity;
        }
    }

    public enum XRNode
    {
        LeftEye,
        RightEye,
        CenterEye,
        Head,
        LeftHand,
        RightHand
    }
}

// Stand-in for the Oculus Utilities (OVRManager, OVRInput, OVRPlugin): no Oculus headset is present here, so
// there is no manager instance and no controller is connected.
using UnityEngine;

public class OVRManager : MonoBehaviour
{
    public static OVRManager instance { get; private set; }

    /// <summary>The platform's quit dialog; there is none here.</summary>
    public static void PlatformUIConfirmQuit()
    {
    }
}

public static class OVRInput
{
    [System.Flags]
    public enum Controller
    {
        LTrackedRemote = 0x01000000,
        RTrackedRemote = 0x02000000
    }

    public static bool IsControllerConnected(Controller controller)
    {
        return false;
    }
}

public static partial class OVRPlugin
{
    public enum PlatformUI
    {
        None = -1,
        ConfirmQuit = 1
    }

    /// <summary>The platform's own UI; there is none here.</summary>
    public static bool ShowUI(PlatformUI ui)
    {
        return false;
    }
}

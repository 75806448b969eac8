// Stand-in for Oculus.Platform's core and application lifecycle: there is no Oculus runtime here,
// so the platform never initializes and the app is never launched by an Oculus deep link.
using System;

namespace Oculus.Platform
{
    public static class Core
    {
        public static void AsyncInitialize(string appId)
        {
        }

        public static bool IsInitialized()
        {
            return false;
        }
    }

    public static class CAPI
    {
        public static IntPtr ovr_ApplicationLifecycle_GetLaunchDetails()
        {
            return IntPtr.Zero;
        }
    }

    public enum LaunchType
    {
        Unknown,
        Normal,
        Invite,
        Coordinated,
        Deeplink
    }
}

namespace Oculus.Platform.Models
{
    public class LaunchDetails
    {
        public readonly LaunchType LaunchType;
        public readonly string DeeplinkMessage;

        public LaunchDetails(IntPtr details)
        {
            LaunchType = LaunchType.Normal;
            DeeplinkMessage = string.Empty;
        }
    }
}

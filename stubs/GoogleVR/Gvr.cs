// Stand-in for the Google VR SDK: no Daydream controller and no Instant Preview here.
// GvrControllerInput.State returns the project's own GvrConnectionState enum
// (002_TaldeVik/src/GvrConnectionState.cs), which Stubs.csproj compiles into this assembly.
using UnityEngine;

public static class GvrControllerInput
{
    public static GvrConnectionState State { get { return GvrConnectionState.Disconnected; } }
}

namespace Gvr.Internal
{
    public class InstantPreview : MonoBehaviour
    {
    }
}

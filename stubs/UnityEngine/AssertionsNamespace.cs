// Stand-in for Unity's UnityEngine.Assertions namespace: an app file (NortaNorSSOInstaller) imports it
// but uses none of its types, so only the namespace is kept.
namespace UnityEngine.Assertions
{
    static class NamespaceMarker
    {
    }
}

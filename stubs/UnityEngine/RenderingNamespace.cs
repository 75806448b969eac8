// Stand-in for Unity's UnityEngine.Rendering namespace: an app file imports it but uses none of its
// types, so only the namespace is kept.
namespace UnityEngine.Rendering
{
    static class NamespaceMarker
    {
    }
}

// Stand-in for the Unity UI Extensions plug-in (UnityEngine.UI.Extensions): an app file imports
// the namespace but uses none of its types, so only the namespace is kept.
namespace UnityEngine.UI.Extensions
{
    static class NamespaceMarker
    {
    }
}

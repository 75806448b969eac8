// Stand-in for UniRx's UniRx.Operators namespace: an app file imports it but uses none of its
// types, so only the namespace is kept.
namespace UniRx.Operators
{
    static class NamespaceMarker
    {
    }
}

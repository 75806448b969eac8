// Stand-in for UnityEngine.CanvasRenderer: the component a UI graphic draws through (plain).
namespace UnityEngine
{
    public sealed class CanvasRenderer : Component
    {
    }
}

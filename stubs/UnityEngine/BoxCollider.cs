// Stand-in for UnityEngine.BoxCollider: a box-shaped collider; it keeps its centre and size (no
// physics runs here).
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }
}

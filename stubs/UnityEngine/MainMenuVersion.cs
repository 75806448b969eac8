// Stand-in for the Transform member the older version's scroll list calls: Translate in the
// transform's own axes or the world's.
namespace UnityEngine
{
    public partial class Transform
    {
        public void Translate(Vector3 translation, Space relativeTo)
        {
            if (relativeTo == Space.World) position += translation;
            else Translate(translation);
        }
    }
}

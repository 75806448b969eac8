// Stand-in for UnityEngine.GL: with no graphics device, native plug-in render events go nowhere.
namespace UnityEngine
{
    public static class GL
    {
        public static void IssuePluginEvent(int eventID)
        {
        }

        // Immediate-mode drawing: nothing is drawn here.
        public const int QUADS = 7;
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadOrtho() { }
        public static void Color(UnityEngine.Color c) { }
        public static void Begin(int mode) { }
        public static void Vertex3(float x, float y, float z) { }
        public static void End() { }
    }
}

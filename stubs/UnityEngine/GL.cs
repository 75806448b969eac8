// Stand-in for UnityEngine.GL: with no graphics device, native plug-in render events go nowhere.
namespace UnityEngine
{
    public static class GL
    {
        public static void IssuePluginEvent(int eventID)
        {
        }
    }
}

// Stand-in for the VRPanorama capture plug-in: the component that records panoramic frames while
// it is enabled (here it only counts the frames it would have captured).
namespace VRPanorama
{
    public class VRCapture : UnityEngine.MonoBehaviour
    {
        public int capturedFrames;

        void LateUpdate()
        {
            capturedFrames++;
        }
    }
}

// Stand-in for AVPro Video's ApplyToMaterial component: it only keeps which player feeds its
// material; no texture is applied.
using UnityEngine;

namespace RenderHeads.Media.AVProVideo
{
    public class ApplyToMaterial : MonoBehaviour
    {
        public MediaPlayer _media;
    }
}

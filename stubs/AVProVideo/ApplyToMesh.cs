// Stand-in for AVPro Video's ApplyToMesh component: it only keeps which player feeds which
// renderer; no texture is applied.
using UnityEngine;

namespace RenderHeads.Media.AVProVideo
{
    public class ApplyToMesh : MonoBehaviour
    {
        [SerializeField] MediaPlayer _media;
        [SerializeField] Renderer _mesh;
        [SerializeField] Texture _defaultTexture;

        public Texture DefaultTexture
        {
            get { return _defaultTexture; }
            set { _defaultTexture = value; }
        }

        public MediaPlayer Player
        {
            get { return _media; }
            set { _media = value; }
        }

        public Renderer MeshRenderer
        {
            get { return _mesh; }
            set { _mesh = value; }
        }
    }
}

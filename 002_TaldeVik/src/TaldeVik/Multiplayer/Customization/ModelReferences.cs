/*
 * Groups the pin transforms, renderers and animation controller of one model so other code reaches
 * them through a single object.
 */
using UnityEngine;

namespace TaldeVik.Multiplayer.Customization
{
    public class ModelReferences
    {
        public Transform hatPin;
        public Transform mouthPin;
        public Renderer[] renderers;
        public Renderer beamRenderer;
        public Renderer glassesRenderer;
        public LivatarAnimationController animationController;
        public Transform selfieCameraPin;
        public Transform haloPin;
    }
}

/*
 * Renders the attached camera once into a new 256 by 256 render texture with a 16-bit depth buffer
 * and returns that texture, so each call allocates a new one.
 */
using UnityEngine;

namespace TaldeVik.Multiplayer
{
    [RequireComponent(typeof(Camera))]
    public class SelfieCamera : MonoBehaviour
    {
        public Texture TakePicture()
        {
            var cam = GetComponent<Camera>();
            RenderTexture selfie = new RenderTexture(256, 256, 16);

            cam.targetTexture = selfie;
            cam.Render();
            cam.targetTexture = null;
            return selfie;
        }
    }
}

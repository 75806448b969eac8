/*
 * The raycaster a canvas uses for the VR pointer in place of the screen-touch GraphicRaycaster:
 * the pointer's ray (IVrDevicePointer) decides what is hit, so this component only marks the
 * canvas as one the pointer reaches.
 */
using UnityEngine;

namespace TaldeVik.Services.VrInput
{
    public class PointerGraphicRaycaster : MonoBehaviour
    {
    }
}

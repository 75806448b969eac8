/*
 * The controller ray pointer of the Daydream prefab, bound by the InputInstaller as IVrDevicePointer.
 */
using TaldeVik.Services.VrInput;
using UnityEngine;

namespace Services.VrInput
{
	public class ControllerPointer : MonoBehaviour, IVrDevicePointer
	{
		// The ray starts at this object and points along its forward axis.
		public Transform PointerTransform { get { return transform; } }

		// No physics raycast here: the point 100 units along the ray (the crosshair's default depth).
		public Vector3 RayHitWorldPosition { get { return transform.position + transform.forward.normalized * 100f; } }

		// No UI raycast here either: the pointer rests on no object.
		public GameObject CurrentPointee { get { return null; } }
	}
}

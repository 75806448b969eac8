/*
 * The pointer of the bound headset (head gaze or controller ray), bound by the InputInstaller.
 */
using UnityEngine;

namespace TaldeVik.Services.VrInput
{
	public interface IVrDevicePointer
	{
		Transform PointerTransform { get; }
		Vector3 RayHitWorldPosition { get; }
		GameObject CurrentPointee { get; }
	}
}

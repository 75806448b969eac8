/*
 * The pointers of the Gear VR prefab, bound by the InputInstaller as IVrDevicePointer.
 */
using TaldeVik.Services.VrInput;
using UnityEngine;

namespace Services.VrInput
{
	public class GearPointers : MonoBehaviour, IVrDevicePointer
	{
	}
}

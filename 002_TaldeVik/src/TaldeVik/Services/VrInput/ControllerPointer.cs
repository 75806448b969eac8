/*
 * The controller ray pointer of the Daydream prefab, bound by the InputInstaller as IVrDevicePointer.
 */
using TaldeVik.Services.VrInput;
using UnityEngine;

namespace Services.VrInput
{
	public class ControllerPointer : MonoBehaviour, IVrDevicePointer
	{
	}
}

/*
 * The head gaze pointer of the Cardboard prefab, bound by the InputInstaller as IVrDevicePointer.
 */
using TaldeVik.Services.VrInput;
using UnityEngine;

namespace Services.VrInput
{
	public class HeadPointer : MonoBehaviour, IVrDevicePointer
	{
	}
}

/*
 * Component on a headset's camera rig that fades the view; the headsets hand it out through
 * IVrHeadset.CameraFader.
 */
using UnityEngine;

namespace TaldeVik.Services.VrInput.Utils
{
	public class CameraFader : MonoBehaviour
	{
	}
}

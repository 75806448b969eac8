/*
 * Component on a headset's camera rig that fades the view; the headsets hand it out through
 * IVrHeadset.CameraFader.
 */
using UnityEngine;

namespace TaldeVik.Services.VrInput.Utils
{
	public class CameraFader : MonoBehaviour
	{
		/// <summary>How far the view is faded out: 0 clear, 1 fully faded.</summary>
		public float FaderAlpha;
	}
}

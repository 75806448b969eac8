using TaldeVik.Services.VrInput.Utils;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.XR;

namespace TaldeVik.Services.VrInput
{
	/// <summary>
	/// Drives a Gear VR headset through the ovr XR device, in VR only. Activate loads the device,
	/// enables XR and recenters once it is ready, and scene loads recenter again. Camera and fader
	/// both come from the serialized camera.
	/// </summary>
	public class GearVr : MonoBehaviour, IVrHeadset
	{
		[SerializeField] private Camera camera = null;

		private bool isMagicWindow = false;

		public HeadsetType Type
		{
			get
			{
				return HeadsetType.OVR;
			}
		}

		public string DeviceName
		{
			get
			{
				return "ovr";
			}
		}

		public Transform Root
		{
			get
			{
				return transform;
			}
		}

		public Camera Camera
		{
			get
			{
				return camera;
			}
		}

		public CameraFader CameraFader
		{
			get
			{
				// The fader is searched under the serialized camera, not under this object.
				return camera.GetComponentInChildren<CameraFader>();
			}
		}

		public bool IsMagicWindow
		{
			get
			{
				return isMagicWindow;
			}

			set
			{
				// The requested value is always overridden to false, with a warning logged.
				isMagicWindow = value;

				isMagicWindow = false;

				Debug.LogWarning("GearVr does not currently support magic window");
			}
		}

		public void Recenter()
		{
			InputTracking.Recenter();
			Root.rotation = Quaternion.identity;
		}

		public void Activate()
		{
			// Activate keeps a single scene-load handler registered.
			SceneManager.sceneLoaded -= OnSceneLoaded;
			SceneManager.sceneLoaded += OnSceneLoaded;

			DeviceUtils.LoadDevice(DeviceName, () =>
			{
				XRSettings.enabled = true;
				Recenter();//Make sure for now we have the camera recentered forward
			});
		}

		public void Deactivate()
		{
			SceneManager.sceneLoaded -= OnSceneLoaded;
		}

		private void OnDestroy()
		{
			SceneManager.sceneLoaded -= OnSceneLoaded;
		}

		private void OnSceneLoaded(UnityEngine.SceneManagement.Scene scene, LoadSceneMode mode)
		{
			Recenter();
		}
	}
}

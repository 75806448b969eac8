using TaldeVik.Services.VrInput.Utils;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.XR;

namespace TaldeVik.Services.VrInput
{
	/// <summary>
	/// Drives a Daydream headset in VR only. Activate loads the daydream XR device, enables XR and
	/// recenters once loading finishes, then recenters again on every scene load. Magic window is
	/// always reported as off.
	/// </summary>
	public class DayDream : MonoBehaviour, IVrHeadset
	{
		private bool isMagicWindow = false;

		public HeadsetType Type
		{
			get
			{
				return HeadsetType.Daydream;
			}
		}

		public string DeviceName
		{
			get
			{
				return "daydream";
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
				return GetComponentInChildren<Camera>();
			}
		}

		public CameraFader CameraFader
		{
			get
			{
				return GetComponentInChildren<CameraFader>();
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
				// Whatever value is assigned, the field ends up false and a warning is logged, and
				// no signal is fired.
				isMagicWindow = value;

				isMagicWindow = false;

				Debug.LogWarning("DayDream does not currently support magic window");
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

			// XR is enabled and the view recentered only when the load callback runs.
			DeviceUtils.LoadDevice(DeviceName, () =>
			{
				XRSettings.enabled = true;
				Recenter();//Make sure for now we have the camera recentered forward
			});
		}

		public void Deactivate()
		{
		}

		private void OnSceneLoaded(UnityEngine.SceneManagement.Scene scene, LoadSceneMode mode)
		{
			Recenter();
		}

		private void OnDestroy()
		{
			SceneManager.sceneLoaded -= OnSceneLoaded;
		}
	}
}

/*
 * Drives a Cardboard headset that can switch between head-mounted VR and a non-headset
 * magic-window view. Setting IsMagicWindow runs Activate, which carries the current yaw over to
 * the new mode, loads the cardboard XR device the first time VR is entered, and toggles XR.
 * Afterwards it fires MagicWindowSignal. Recenter resets rotations for whichever mode is active,
 * and it also runs when a scene loads or the user double taps while in VR.
 */
using TaldeVik.Services.VrInput.Utils;
using System;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.XR;
using Zenject;

namespace TaldeVik.Services.VrInput
{
	public class Cardboard : MonoBehaviour, IVrHeadset
	{
		[Inject] private MagicWindowSignal magicWindowSignal = null;

		[SerializeField] private bool instantPreviewSupported = false;
		[SerializeField] private Gvr.Internal.InstantPreview instantPreviewPrefab = null;

		[SerializeField] private Transform magicWindowTransform = null;
		[SerializeField] private Camera mainCamera = null;

		/// <summary>
		/// The component starts in magic-window mode, so XR stays disabled until IsMagicWindow is
		/// set to false.
		/// </summary>
		private bool isMagicWindow = true;
		private bool isVRInit = false;
		/// <summary>
		/// This value is in milliseconds and is used as the quiet gap that ends a tap burst in
		/// OnEnable.
		/// </summary>
		private const float DoubleTapTimeSpan = 250.0f;
		private IDisposable doubleTapSubscription;

		public HeadsetType Type
		{
			get
			{
				return HeadsetType.Cardboard;
			}
		}

		public string DeviceName
		{
			get
			{
				return "cardboard";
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
				return mainCamera;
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
				// Assigning the current value returns early, so Activate does not run and the
				// signal is not fired.
				if (isMagicWindow == value)
				{
					return;
				}

				isMagicWindow = value;
				Activate();

				magicWindowSignal.Fire(isMagicWindow);
			}
		}

		private void RecenterMagicWindow()
		{
			magicWindowTransform.localRotation = Quaternion.identity;
			Camera.transform.localRotation = Quaternion.identity;
		}

		private void RecenterCardboard()
		{
			// In landscape-right or portrait-upside-down orientation, this applies a 180 degree
			// yaw before tracking is recentered.
			magicWindowTransform.localRotation = Quaternion.identity*GetRotatedForward();
			InputTracking.Recenter();
		}

		public void Recenter()
		{
			if (isMagicWindow)
			{
				RecenterMagicWindow();
			}
			else
			{
				RecenterCardboard();
			}

			Root.rotation = Quaternion.identity;

		}

		public void Activate()
		{
			// The yaw carries over between modes. Going into magic window keeps the camera's full
			// world angles, and going into VR keeps only the Y angle of the magic-window
			// transform. The result is written back at the end of this method.
			Vector3 cameraEuler = Vector3.zero;
			if (isMagicWindow)
			{
				cameraEuler = Camera.transform.eulerAngles;
				RecenterCardboard();
			}
			else
			{
				cameraEuler.y = magicWindowTransform.localEulerAngles.y;
				RecenterMagicWindow();
			}

			// The handler is removed before it is added, so one scene load triggers Recenter once.
			SceneManager.sceneLoaded -= OnSceneLoaded;
			SceneManager.sceneLoaded += OnSceneLoaded;

			// The device loads only when VR is first entered. isVRInit becomes true only inside
			// the load callback, so until then XR is not toggled below.
			if (!isVRInit && !isMagicWindow)
			{
				DeviceUtils.LoadDevice(DeviceName, () =>
				{
					XRSettings.enabled = true;
					isVRInit = true;
				});
			}

			if (isVRInit)
			{
				XRSettings.enabled = !isMagicWindow;
			}
			
			if (isMagicWindow)
			{
				// Non Vr doesn't support aspect ratio based on its device settings, so we must reset it
				Camera.ResetAspect();
			}

			magicWindowTransform.localEulerAngles = cameraEuler;
		}

		public void Deactivate()
		{
		}

		public void OnEnable()
		{
			// Left mouse or touch presses, counted only while in VR mode.
			var tapStream = Observable.Where(Observable.EveryUpdate(), _ => Input.GetMouseButtonDown(0))
									  .Where(_ => !IsMagicWindow);

			// Taps are buffered until 250 ms pass with no new tap. For example, taps at 0 ms and
			// 200 ms are emitted together at about 450 ms as two items, which triggers Recenter,
			// while a single tap is dropped.
			doubleTapSubscription = tapStream.Buffer(tapStream.Throttle(TimeSpan.FromMilliseconds(DoubleTapTimeSpan)))
					 .Where(xs => xs.Count >= 2)
					 .Subscribe(xs =>
			                {
                                Recenter();
			                })
					 .AddTo(gameObject);
		}

		public void OnDisable()
		{
			if (doubleTapSubscription != null)
			{
				doubleTapSubscription.Dispose();
				doubleTapSubscription = null;
			}
		}

		private void OnDestroy()
		{
			SceneManager.sceneLoaded -= OnSceneLoaded;
		}

		private void OnSceneLoaded(UnityEngine.SceneManagement.Scene scene, LoadSceneMode mode)
		{
			Recenter();
		}

		private Quaternion GetRotatedForward()
		{
			var rot = Quaternion.identity;
			var orientation = Input.deviceOrientation;
			if (orientation == DeviceOrientation.LandscapeRight || orientation == DeviceOrientation.PortraitUpsideDown)
			{
				rot = Quaternion.Euler(0.0f, 180.0f, 0.0f);
			}

			return rot;
		}
	}
}

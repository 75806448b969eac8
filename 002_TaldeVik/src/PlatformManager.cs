using TaldeVik.Services.VrInput;
using TaldeVik.Configuration;
using System;
using UnityEngine;
using Redux;
using TaldeVik;
using TaldeVik.ApplicationActions;
using UniRx;

public class PlatformManager: IDisposable
{
	private enum EditorMode
	{
		Default,
		MWOnly,
		VROnly
	}
	#region STATIC_METHODS

	private static bool CardboardVRModeEnabled;

	public static HeadsetType CurrentHMDSettings => ConfigurationManager.BuildConfiguration.Hmd;

	#endregion STATIC_METHODS

	#region BACKING_FIELDS

	private Store store;
	private ApplicationState applicationState;

	private CompositeDisposable disposables = new CompositeDisposable();
	
	#endregion BACKING_FIELDS

	public PlatformManager(MagicWindowSignal magicWindowSignal, Store _store, ApplicationState _applicationState)
	{
		this.store = _store;
		this.applicationState = _applicationState;

		if (IsCardboard())
		{
			CardboardVRModeEnabled = UnityEngine.XR.XRSettings.enabled;
		}

		if (IsOVR())
		{
			store.Dispatch(new SetPlatform {Platform = Platform.GearVR}, applicationState);
		}
		else if (IsMagicWindow())
		{
			store.Dispatch(new SetPlatform {Platform = Platform.MagicWindow}, applicationState);
		}
		else if (IsCardboard())
		{
			store.Dispatch(new SetPlatform {Platform = Platform.Cardboard}, applicationState);
		}
		else if (IsDaydream())
		{
			store.Dispatch(new SetPlatform {Platform = Platform.Daydream}, applicationState);
		}

		magicWindowSignal.AsObservable
		                 .Subscribe(OnCardboardModeChange)
		                 .AddTo(disposables);
	}

	/// <summary>
	/// If the user has a standalone VR headset
	/// </summary>
	/// <returns>True if the device type is OVR</returns>
	public static bool IsOVR()
	{
		return CurrentHMDSettings == HeadsetType.OVR;
	}

	/// <summary>
	/// If the device is maigc window or cardboard
	/// </summary>
	/// <returns>True, if the device is Cardboard, False otherwise</returns>
	public static bool IsCardboard()
	{
		return CurrentHMDSettings == HeadsetType.Cardboard;
	}

	/// <summary>
	/// If the device is magic window

	/// </summary>
	/// <returns>True, if the device is Cardboard with VR mode disabled, False otherwise</returns>
	public static bool IsMagicWindow()
	{
		return (CurrentHMDSettings == HeadsetType.Cardboard) && (!CardboardVRModeEnabled);
	}

	/// <summary>
	/// If the device is a Google Daydream VR headset
	/// </summary>
	/// <returns>True, if the device is Daydream, False otherwise</returns>
	public static bool IsDaydream()
	{
		return CurrentHMDSettings == HeadsetType.Daydream;
	}

	/// <summary>
	/// Check whether the screen diagonal is larger than 6.5 inches.
	/// </summary>
	public static bool DeviceIsTablet()
	{
		float width = Screen.width / Screen.dpi;
		float height = Screen.height / Screen.dpi;
		float screenInches = Mathf.Sqrt(Mathf.Pow(width, 2) + Mathf.Pow(height, 2));

		return screenInches > 6.5f;
	}

	public static string GetCurrentPlatformName()
	{
		var platformName = String.Empty;
		if (IsOVR())
		{
			platformName = "Gear VR";
		}
		else if (IsMagicWindow())
		{
			platformName = "Magic Window";
		}
		else if (IsCardboard())
		{
			platformName = "Cardboard";
		}
		else if (IsDaydream())
		{
			platformName = "Daydream";
		}
		return platformName;
	}

#region Event_Methods

	void OnCardboardModeChange(bool isMagicWindow)
	{
		CardboardVRModeEnabled = !isMagicWindow;
		store.Dispatch(isMagicWindow ? new SetPlatform {Platform = Platform.MagicWindow} : new SetPlatform {Platform = Platform.Cardboard},
			applicationState);
	}
	#endregion
	public void Dispose()
	{
		disposables.Dispose();
	}
}

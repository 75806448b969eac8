/*
 * 3D counterpart of DVRScreenMenu built on VRButton. Start gives each button a callback that
 * raises the matching event if a handler is attached, with no vibration. The same IDVRMenu calls
 * toggle visibility through GameObjects and lock buttons through VRButton.SetIsLocked, so
 * DVRController can swap this menu with the screen menu.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DVRTableMenu : MonoBehaviour, IDVRMenu
{
	[SerializeField] private VRButton liveButton;
	[SerializeField] private VRButton rewindButton;
	[SerializeField] private VRButton forwardButton;

	public event Action OnGoLiveClick;
	public event Action OnRewindClick;
	public event Action OnForwardClick;

	private void Start()
	{
		liveButton.Init(() => 
		{
			if(OnGoLiveClick != null)
			{
				OnGoLiveClick();
			}
		});
		rewindButton.Init(() => 
		{
			if (OnRewindClick != null)
			{
				OnRewindClick();
			}
		});
		forwardButton.Init(() => 
		{
			if (OnForwardClick != null)
			{
				OnForwardClick();
			}
		});
	}

	/// <summary>
	/// Hiding the whole object also hides all three buttons, whatever their own state.
	/// </summary>
	public void SetMenuActive(bool isActive)
	{
		gameObject.SetActive(isActive);
	}

	public void SetLiveButtonActive(bool isActive)
	{
		liveButton.gameObject.SetActive(isActive);
	}

	public void SetRewindButtonActive(bool isActive)
	{
		rewindButton.gameObject.SetActive(isActive);
	}

	public void SetForwardButtonActive(bool isActive)
	{
		forwardButton.gameObject.SetActive(isActive);
	}

	public void SetLiveButtonLocked(bool isLocked)
	{
		liveButton.SetIsLocked(isLocked);
	}

	public void SetRewindButtonLocked(bool isLocked)
	{
		rewindButton.SetIsLocked(isLocked);
	}

	public void SetForwardButtonLocked(bool isLocked)
	{
		forwardButton.SetIsLocked(isLocked);
	}
}

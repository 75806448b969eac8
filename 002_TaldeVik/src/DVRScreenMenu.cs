/*
 * Flat Unity UI version of the DVR menu. Each of the three buttons vibrates the device (harder for
 * Forward) and then raises its matching event, which DVRController handles while this menu is
 * current. Visibility toggles the menu or button GameObjects, while locking only changes whether a
 * button is interactable, so a locked button stays visible.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DVRScreenMenu : MonoBehaviour, IDVRMenu
{
	[SerializeField] private Button liveButton;
	[SerializeField] private Button rewindButton;
	[SerializeField] private Button forwardButton;

	public event Action OnGoLiveClick;
	public event Action OnRewindClick;
	public event Action OnForwardClick;

	private void Start()
	{
		liveButton.onClick.AddListener(() =>
		{
			Vibration.Instance.Vibrate((int)Vibration.VibrateIntensity.MEDIUM);
			// The check skips the call when no handler is attached.
			if(OnGoLiveClick != null)
			{
				OnGoLiveClick();
			}
		});
		rewindButton.onClick.AddListener(() =>
		{
			Vibration.Instance.Vibrate((int)Vibration.VibrateIntensity.MEDIUM);
			if (OnRewindClick != null)
			{
				OnRewindClick();
			}
		});
		forwardButton.onClick.AddListener(() =>
		{
			Vibration.Instance.Vibrate((int)Vibration.VibrateIntensity.HIGH);
			if (OnForwardClick != null)
			{
				OnForwardClick();
			}
		});
	}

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
		liveButton.interactable = !isLocked;
	}

	public void SetRewindButtonLocked(bool isLocked)
	{
		rewindButton.interactable = !isLocked;
	}

	public void SetForwardButtonLocked(bool isLocked)
	{
		forwardButton.interactable = !isLocked;
	}
}

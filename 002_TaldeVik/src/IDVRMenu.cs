/*
 * Menu contract with go-live, rewind and forward buttons: clicks arrive as events, while each
 * button's active and locked states are set separately.
 */
using System;
using UnityEngine;

public interface IDVRMenu
{
	event Action OnGoLiveClick;
	event Action OnRewindClick;
	event Action OnForwardClick;
	
	
	void SetMenuActive(bool isActive);
	
	void SetLiveButtonActive(bool isActive);
	void SetRewindButtonActive(bool isActive);
	void SetForwardButtonActive(bool isActive);
	
	void SetLiveButtonLocked(bool isLocked);
	void SetRewindButtonLocked(bool isLocked);
	void SetForwardButtonLocked(bool isLocked);
}

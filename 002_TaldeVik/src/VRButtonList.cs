/*
 * Makes its buttons a single-choice group. The first button starts selected, and each button's
 * click selects it and deselects the rest. Because VRButton ignores clicks while selected, the
 * current choice cannot be clicked again.
 */
using UnityEngine;

public class VRButtonList : MonoBehaviour {
	[SerializeField]
	VRButton[] buttons;

	System.Action<int> selectedCallback;
	public void Init(System.Action<int> selectedCallback){
		this.selectedCallback = selectedCallback;
	}

	void Start() {
		RefreshButtons();
	}

	void RefreshButtons() {
		if(buttons.Length > 0) {
			buttons[0].SetIsSelected(true);
			for(int i = 0; i < buttons.Length; i++) {
				// A copy made on each pass, so each lambda captures its own index and not the loop
				// variable's final value.
				int buttonIndex = i;
				buttons[i].Init(() => { ClickAButton(buttonIndex); });
			}
		}
	}

	public void SetButtons(VRButton[] buttons) {
		// The buttons being replaced stop reporting clicks to this list.
		if(this.buttons != null) {
			foreach(var oldButton in this.buttons) {
				if(oldButton != null) {
					oldButton.ClearCallback();
				}
			}
		}
		// The loop runs over the incoming array, which shadows the field, so those buttons start
		// with no callback and no selection.
		foreach(var button in buttons) {
			button.ClearCallback();
			button.SetIsSelected(false);
		}

		this.buttons = buttons;
		RefreshButtons();
	}

	public VRButton[] GetButtons() {
		return buttons;
	}

	public void ClickAButton(int buttonIndex) {
		// An index at or past the end is ignored and raises no callback.
		if(buttonIndex < buttons.Length) {
			for(int i = 0; i < buttons.Length; i++) {
				buttons[i].SetIsSelected(buttonIndex == i);
			}

			if(selectedCallback != null) {
				selectedCallback(buttonIndex);
			}
		}
	}
}

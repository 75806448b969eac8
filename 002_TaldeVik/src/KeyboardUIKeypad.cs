using System;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Container type for the keypad parts of the KeyboardUI.
/// </summary>
public class KeyboardUIKeypad : MonoBehaviour {

	#region UI Container Types

	[Serializable]
	public class KeyboardLotusButton {
		public Text text;
		public VRButton button;
	}

	#endregion

	/// <summary>
	/// Buttons are filled in array order by KeyboardUI, so their order here decides which key text
	/// each button receives.
	/// </summary>
	public KeyboardLotusButton[] buttons;
}

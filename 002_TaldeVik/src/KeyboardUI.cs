/*
 * Drives a VR on-screen keyboard: keyset buttons refill the shared key pads, key presses append
 * text to whichever input field is selected, and a per-frame coroutine redraws that field with
 * masking and a blinking cursor. Start wires every button callback, picks the first parameter set,
 * keyset and input field, and only then starts the redraw loop, because redraws and key presses
 * read currentInputField. The text being typed lives in currentText and is copied into the
 * selected field's own currentText on every edit, so switching fields brings back each field's
 * text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UI-wrapper for using a virtual keyboard when in VR.
/// </summary>
public class KeyboardUI : Coroutiner {

	/// <summary>
	/// Seconds the newest password character stays readable after it is typed, before
	/// MakePasswordString masks it.
	/// </summary>
	private const float LINGERING_CHARACTER_TIME = 1.5f;
	/// <summary>
	/// The cursor is hidden for the first half of each real-time second and shown for the second
	/// half.
	/// </summary>
	private const float TYPER_BLINKING_TIME = 0.5f;

	#region Panel Types

	[Serializable]
	private class KeyboardParameters {
		public string id;
		public KeyboardKeyset[] keysets;
		public KeyboardKeyset persistentKeyset;
	}

	[Serializable]
	private class KeyboardKeyset {

		public string displayName;

		public int keyLayoutOffset;
		public string[] keyText;
	}

	#endregion

	#region UI Container Types

	[Serializable]
	private class KeyboardModeSelectionUI {
		public VRButtonList buttonList;
		public KeyboardModeSelectionButton[] buttons;
	}

	[Serializable]
	private class KeyboardModeSelectionButton {
		public Text text;
	}

	[Serializable]
	private class KeyboardInputField {
		public Text textField;

		public VRButton selectionButton;

		public bool isPassword;

		public GameObject[] selectedObjects;
		public GameObject[] unselectedObjects;

		[HideInInspector]
		public string currentText;
		[HideInInspector]
		public float lastInputTime;
	}

	[Serializable]
	private class KeyboardLotusUI {
		public GameObject root;

		public CanvasGroup canvasGroup;

		public VRButton deleteButton;
		public VRButton spaceButton;
		
		public KeyboardUIKeypad[] keypads;
		public KeyboardUIKeypad perisitantKeypad;
	}

	[Serializable]
	private class KeyboardLoginPanel {
		public VRButton loginButton;
	}

	#endregion

	#region VR Fields

	[SerializeField]
	private KeyboardParameters[] keyboardParameters;

	[SerializeField]
	private KeyboardModeSelectionUI modeSelectionUI;
	[SerializeField]
	private KeyboardInputField[] inputFields;
	[SerializeField]
	private KeyboardLotusUI lotusUI;
	[SerializeField]
	private KeyboardLoginPanel loginPanel;

	#endregion

	#region Internal State

	private KeyboardParameters currentParameters;
	private KeyboardInputField currentInputField;
	/// <summary>
	/// Working text of the selected field; after each edit it equals currentInputField.currentText.
	/// </summary>
	private string currentText;

	#endregion

	#region Lifecycle

	private void Start() {
		currentText = string.Empty;

		// Only the first parameter set is ever loaded here.
		currentParameters = keyboardParameters[0];

		// Labels only as many mode buttons as both arrays allow; any extra buttons keep their
		// existing text.
		for (int i = 0; i < currentParameters.keysets.Length && i < modeSelectionUI.buttons.Length; i++) {
			modeSelectionUI.buttons[i].text.text = currentParameters.keysets[i].displayName;
		}
		modeSelectionUI.buttonList.Init(index => {
			LoadKeyset(currentParameters.keysets[index]);
		});

		lotusUI.deleteButton.Init(() => {
			// Deleting from empty text does nothing.
			if (currentText.Length >= 1) {
				currentText = currentText.Remove(currentText.Length - 1);
				currentInputField.currentText = currentText;
				RefreshInputText();
			}
		});

		lotusUI.spaceButton.Init(() => {
			InputPhrase(" ");
		});

		int currentKeyIndex = 0;
		// The persistent keypad is filled once, with its own index count starting at zero, and
		// LoadKeyset never touches it, so its keys stay the same across modes.
		PopulateKeypad(lotusUI.perisitantKeypad, currentParameters.persistentKeyset, ref currentKeyIndex);

		foreach (KeyboardInputField inputField in inputFields) {
			// Copy so that each selection callback keeps its own field reference.
			KeyboardInputField field = inputField;
			field.selectionButton.Init(() => {
				SwitchInputFields(field);
			});
		}

		LoadKeyset(currentParameters.keysets[0]);
		SwitchInputFields(inputFields[0]);

		// Redrawing every frame keeps the cursor blinking and lets the last password character
		// time out even when no key is pressed.
		StartPersistentCoroutine(RefreshInputTextCoroutine());
	}

	/// <summary>
	/// One entry per input field, in inspector order, with unmasked text.
	/// </summary>
	public string[] GetInputedText() {
		string[] value = new string[inputFields.Length];
		for (int i = 0; i < inputFields.Length; i++) {
			value[i] = inputFields[i].currentText;
		}
		return value;
	}

	/// <summary>
	/// Empties the stored and displayed text of every field and the working text, so the selected
	/// field carries on from empty.
	/// </summary>
	public void ClearInputText() {
		currentText = string.Empty;
		for (int i = 0; i < inputFields.Length; i++) {
			inputFields[i].currentText = string.Empty;
			inputFields[i].textField.text = string.Empty;
		}
	}

	#endregion

	#region Keyboard Switching

	private void LoadKeyset(KeyboardKeyset keyset) {
		StartPersistentCoroutine(LoadKeysetCoroutine(keyset));
	}

	/// <summary>
	/// Uses real time, so the squash animation also runs when Time.timeScale is zero: the scale
	/// eases from 1 to 0.8 over 0.1 s, the keys are swapped while small, then it eases back to 1
	/// over the next 0.1 s.
	/// </summary>
	private IEnumerator LoadKeysetCoroutine(KeyboardKeyset keyset) {
		float startTime = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup < startTime + 0.1f) {
			lotusUI.root.transform.localScale =
				Vector3.one * Mathf.Lerp(1f, 0.8f, (Time.realtimeSinceStartup - startTime) / 0.1f);
			yield return null;
		}

		int currentKeyIndex = 0;
		foreach (KeyboardUIKeypad keypad in lotusUI.keypads) {
			PopulateKeypad(keypad, keyset, ref currentKeyIndex);
		}

		while (Time.realtimeSinceStartup < startTime + 0.2f) {
			lotusUI.root.transform.localScale =
				Vector3.one * Mathf.Lerp(0.8f, 1f, ((Time.realtimeSinceStartup) - (startTime+0.1f)) / 0.1f);
			yield return null;
		}
		// The last frame can end before the lerp reaches 1, so the scale is set exactly.
		lotusUI.root.transform.localScale = Vector3.one;
	}

	/// <summary>
	/// currentKeyIndex runs on across every keypad filled in one pass, so the pads act as one
	/// continuous row of keys, and keyLayoutOffset shifts where the keyset starts. With offset 2
	/// and three key texts, buttons 0 and 1 are blanked and locked, buttons 2 to 4 get keyText 0 to
	/// 2, and any later buttons are blanked and locked.
	/// </summary>
	private void PopulateKeypad(KeyboardUIKeypad keypad, KeyboardKeyset keyset, ref int currentKeyIndex) {
		foreach (KeyboardUIKeypad.KeyboardLotusButton button in keypad.buttons) {
			int keysetIndex = currentKeyIndex - keyset.keyLayoutOffset;
			if (keysetIndex < 0 || keysetIndex >= keyset.keyText.Length) {
				button.text.text = string.Empty;
				button.button.Init(null);
				button.button.SetIsLocked(true);
				currentKeyIndex++;
			} else {
				button.button.SetIsLocked(false);
				// Captured per button so each callback types its own phrase.
				string buttonPhrase = keyset.keyText[keysetIndex];
				button.text.text = buttonPhrase.ToString();
				button.button.Init(() => {
					InputPhrase(buttonPhrase);
				});
				currentKeyIndex++;
			}
		}
	}
	
	#endregion

	#region Internals

	/// <summary>
	/// The recorded time lets a password field show the new character until
	/// LINGERING_CHARACTER_TIME has passed.
	/// </summary>
	private void InputPhrase(string phrase) {
		currentText += phrase;
		currentInputField.currentText = currentText;
		currentInputField.lastInputTime = Time.realtimeSinceStartup;
		RefreshInputText();
	}

	#endregion

	#region UI State Updates

	private void SwitchInputFields(KeyboardInputField keyboardInputField) {
		// Redraws the field being left without a cursor; the default lastInputTime keeps the
		// elapsed time above the lingering time, so every password character is masked.
		if (currentInputField != null) {
			if (currentInputField.isPassword) {
				currentInputField.textField.text = MakePasswordString(currentInputField.currentText);
			} else {
				currentInputField.textField.text = currentInputField.currentText;
			}

			foreach (GameObject selectedObject in currentInputField.selectedObjects) {
				selectedObject.SetActive(false);
			}
			foreach (GameObject unselectedObject in currentInputField.unselectedObjects) {
				unselectedObject.SetActive(true);
			}
		}
		foreach (GameObject selectedObject in keyboardInputField.selectedObjects) {
			selectedObject.SetActive(true);
		}
		foreach (GameObject unselectedObject in keyboardInputField.unselectedObjects) {
			unselectedObject.SetActive(false);
		}

		// Loads the new field's saved text so further edits continue it.
		currentText = keyboardInputField.currentText;
		currentInputField = keyboardInputField;
	}

	/// <summary>
	/// Example: for "abc" with the last input 1 s ago the result is "••c"; 2 s ago it is "•••". An
	/// empty string gives an empty result.
	/// </summary>
	private string MakePasswordString(string phraseText, float lastInputTime = -10f) {
		StringBuilder sb = new StringBuilder();
		for (int i = 0; i < phraseText.Length; i++) {
			bool atEndOfStringAndNewChar = i == phraseText.Length - 1 && 
			                               Time.realtimeSinceStartup - lastInputTime < LINGERING_CHARACTER_TIME;

			if (atEndOfStringAndNewChar) {
				sb.Append(phraseText[i]);
			} else {
				sb.Append('•');
			}
		}
		return sb.ToString();
	}

	private IEnumerator RefreshInputTextCoroutine() {
		while (true) {
			RefreshInputText();
			yield return null;
		}
	}

	/// <summary>
	/// Needs currentInputField to be set; the cursor is added after masking, so it is never masked
	/// itself.
	/// </summary>
	private void RefreshInputText() {
		if (currentInputField.isPassword) {
			currentInputField.textField.text = MakePasswordString(currentText, currentInputField.lastInputTime);
		} else {
			currentInputField.textField.text = currentText;
		}
		// Example: at 12.7 s the remainder 0.7 is above 0.5, so the cursor shows; at 12.3 s it is
		// hidden.
		if (Time.realtimeSinceStartup % 1f > TYPER_BLINKING_TIME) {
			currentInputField.textField.text += "|";
		}
	}

	#endregion
}

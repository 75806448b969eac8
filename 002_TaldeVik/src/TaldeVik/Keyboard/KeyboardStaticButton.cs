/*
 * On Start, shows the assigned value on the child label, then fires a key-press signal on every
 * click until destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Zenject;
using UniRx;

namespace TaldeVik.Keyboard {
	public class KeyboardStaticButton : MonoBehaviour {
		[Inject]
		KeyPressedSignal keyPressedSignal;
		[Inject]
		KeyboardState keyboard;

		public string value;
		Button button;
		TextMeshProUGUI text;

		void Start() {
			button = GetComponent<Button>();
			text = GetComponentInChildren<TextMeshProUGUI>();

			text.text = value;
			button.OnClickAsObservable()
				.TakeUntilDestroy(this)
				.Subscribe(_ => {
					// Sends the label text, which Start set from value.
					keyPressedSignal.Fire(text.text);
				});
		}
	}
}

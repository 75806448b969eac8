/*
 * Wires up one keyboard key. Init finds the child Text and the optional Image, then hooks the
 * Button's click. Each click raises OnVRKeyboardBtnClick with the label's text, even when an icon
 * is hiding the label.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Almedex.VRKeyboard {
    public class VRKeyboardButton : VRKeyboardBase {
        private Button button;
        private Text label;
        private Image icon;

        private void OnDestroy() {
            // Removes the listener only if Init added it.
            if (Initialized) button.onClick.RemoveListener(HandleClick);
        }

        /// <summary>
        /// Runs once. The label is shown only when there is no icon. SetKeyText and clicks both
        /// read label, so Init must come first.
        /// </summary>
        public void Init() {
            if (!Initialized) {
                var iconTransform = transform.Find("Image");
                if (iconTransform != null)
                    icon = iconTransform.GetComponent<Image>();
                label = transform.Find("Text").GetComponent<Text>();
                label.enabled = icon == null;
                button = GetComponent<Button>();
                button.onClick.AddListener(HandleClick);
                Initialized = true;
            }
        }

        public void SetKeyText(string value, bool ignoreIcon = false) {
            label.text = value;
            if (icon != null) {
                // ignoreIcon=true shows the text and hides the icon; false does the reverse.
                label.enabled = ignoreIcon;
                icon.enabled = !ignoreIcon;
            }
        }

        private void HandleClick() {
            if (OnVRKeyboardBtnClick != null)
            {
                OnVRKeyboardBtnClick(label.text);
            }
        }
    }
}

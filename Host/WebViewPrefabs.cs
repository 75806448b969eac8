/*
 * The VR web view prefab's page panel and keyboard, as the prefab holds them: the page is drawn
 * on the "WebView" panel (VrWebView, fed by the headset pointer), and the "Keyboard" panel has its
 * own GameObjectContext (binding its KeyboardState) with the keys: the lower-case letters, and
 * over them the upper-case set and the symbols set (digits and signs) of KeyboardStaticButtons,
 * which the shift and symbols toggles' persistent listeners (GameObject.SetActive) show and hide;
 * space, backspace, enter, and VRKeyboardWebView, which types what the keys send into the page's
 * focused field.
 */
using TaldeVik.Keyboard;
using TMPro;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace TaldeVik.Host
{
    public static partial class SceneTable
    {
        const string LowerCaseKeys = "abcdefghijklmnopqrstuvwxyz";
        const string UpperCaseKeys = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        const string SymbolKeys = "0123456789@#$%&*+-=_.,:;!?()'\"";

        static void VrWebViewParts(GameObject prefab)
        {
            var page = prefab.transform.Find("WebView").gameObject;
            var webView = page.AddComponent<VrWebView>();
            Set(webView, "rectTransform", page.AddComponent<RectTransform>());
            Set(webView, "rawImage", Child<RawImage>(page, "Page"));

            var keyboard = prefab.transform.Find("Keyboard").gameObject;
            Set(webView, "KeyboardGameObject", keyboard);
            keyboard.AddComponent<GameObjectContext>();
            var binding = keyboard.AddComponent<ZenjectBinding>();
            binding.Components = new Component[] { keyboard.AddComponent<KeyboardState>() };
            keyboard.AddComponent<VRKeyboardWebView>();

            var keys = new GameObject("Keys");
            keys.transform.SetParent(keyboard.transform, false);
            KeySet(keys, "LowerCase", LowerCaseKeys, true);
            var upperCase = KeySet(keys, "UpperCase", UpperCaseKeys, false);
            var symbols = KeySet(keys, "Symbols", SymbolKeys, false);
            Child<Button>(keys, "Space").gameObject.AddComponent<Spacebar>();
            Child<Button>(keys, "Backspace").gameObject.AddComponent<BackspaceKey>();
            Child<Button>(keys, "Enter").gameObject.AddComponent<EnterKey>();
            var shift = Child<Toggle>(keys, "Shift");
            shift.gameObject.AddComponent<UpperLowerCaseToggle>();
            UnityEventTools.AddPersistentListener(shift.onValueChanged, upperCase.SetActive);
            var symbolsToggle = Child<Toggle>(keys, "SymbolsToggle");
            symbolsToggle.gameObject.AddComponent<AlphaSymbolToggleKey>();
            UnityEventTools.AddPersistentListener(symbolsToggle.onValueChanged, symbols.SetActive);
        }

        /// <summary>A set of keys, one KeyboardStaticButton for each character (a later set lies over the earlier ones).</summary>
        static GameObject KeySet(GameObject keys, string name, string characters, bool shown)
        {
            var set = new GameObject(name);
            set.transform.SetParent(keys.transform, false);
            set.SetActive(shown);
            foreach (var key in characters)
            {
                var button = Child<Button>(set, key.ToString());
                Child<TextMeshProUGUI>(button.gameObject, "Text");
                button.gameObject.AddComponent<KeyboardStaticButton>().value = key.ToString();
            }
            return set;
        }
    }
}

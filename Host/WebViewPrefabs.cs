/*
 * The VR web view prefab's page panel and keyboard, as the prefab holds them: the page is drawn
 * on the "WebView" panel (VrWebView, fed by the headset pointer), and the "Keyboard" panel has its
 * own GameObjectContext (binding its KeyboardState) with the keys: letters and digits
 * (KeyboardStaticButton), space, backspace, enter, the shift and symbols toggles, and
 * VRKeyboardWebView, which types what the keys send into the page's focused field.
 */
using TaldeVik.Keyboard;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace TaldeVik.Host
{
    public static partial class SceneTable
    {
        const string KeyboardKeys = "abcdefghijklmnopqrstuvwxyz0123456789@.-_";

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
            foreach (var key in KeyboardKeys)
            {
                var button = Child<Button>(keys, key.ToString());
                Child<TextMeshProUGUI>(button.gameObject, "Text");
                button.gameObject.AddComponent<KeyboardStaticButton>().value = key.ToString();
            }
            Child<Button>(keys, "Space").gameObject.AddComponent<Spacebar>();
            Child<Button>(keys, "Backspace").gameObject.AddComponent<BackspaceKey>();
            Child<Button>(keys, "Enter").gameObject.AddComponent<EnterKey>();
            Child<Toggle>(keys, "Shift").gameObject.AddComponent<UpperLowerCaseToggle>();
            Child<Toggle>(keys, "Symbols").gameObject.AddComponent<AlphaSymbolToggleKey>();
        }
    }
}

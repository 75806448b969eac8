using System;
using System.Linq;
using System.Reflection;
using TaldeVik.Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace TaldeVik.Tests.WebViews
{
    /// <summary>The older lotus keyboard (KeyboardUI): keysets laid over its keypads, delete and space, two input fields
    /// (the second a password field). It is set up here as its serialized fields would be in a scene.</summary>
    public class KeyboardUITests : EngineTest
    {
        static object New(string nestedType, params object[] fieldsAndValues)
        {
            var value = Activator.CreateInstance(typeof(KeyboardUI).GetNestedType(nestedType, BindingFlags.NonPublic), true);
            for (int i = 0; i < fieldsAndValues.Length; i += 2) SceneTable.Set(value, (string)fieldsAndValues[i], fieldsAndValues[i + 1]);
            return value;
        }

        static Array Array(string nestedType, params object[] items)
        {
            var array = System.Array.CreateInstance(typeof(KeyboardUI).GetNestedType(nestedType, BindingFlags.NonPublic), items.Length);
            for (int i = 0; i < items.Length; i++) array.SetValue(items[i], i);
            return array;
        }

        static T Child<T>(GameObject parent, string name) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go.AddComponent<T>();
        }

        static KeyboardUIKeypad Keypad(GameObject parent, string name, int keys)
        {
            var keypad = Child<KeyboardUIKeypad>(parent, name);
            keypad.buttons = Enumerable.Range(0, keys).Select(i =>
            {
                var button = Child<VRButton>(keypad.gameObject, "Key" + i);
                return new KeyboardUIKeypad.KeyboardLotusButton { button = button, text = Child<Text>(button.gameObject, "Text") };
            }).ToArray();
            return keypad;
        }

        static string Shown(Text field)
        {
            return field.text.TrimEnd('|');
        }

        [Fact]
        public void KeysTypeTheirKeysetsTextIntoTheSelectedFieldWhichKeepsItAndAPasswordShowsOnlyItsLastCharacter()
        {
            KeyboardUI keyboard = null;
            Text email = null, password = null;
            VRButton emailButton = null, passwordButton = null, delete = null, space = null;
            KeyboardUIKeypad keypad = null, persistent = null;
            VRButtonList modes = null;
            LoadScene("Keyboard", () =>
            {
                var root = new GameObject("Keyboard");
                root.SetActive(false);
                keyboard = root.AddComponent<KeyboardUI>();
                modes = Child<VRButtonList>(root, "Modes");
                var modeButtons = new[] { Child<VRButton>(modes.gameObject, "Letters"), Child<VRButton>(modes.gameObject, "Digits") };
                SceneTable.Set(modes, "buttons", modeButtons);
                var lotus = Child<RectTransform>(root, "Lotus").gameObject;
                keypad = Keypad(lotus, "Keypad", 3);
                persistent = Keypad(lotus, "Persistent", 1);
                delete = Child<VRButton>(lotus, "Delete");
                space = Child<VRButton>(lotus, "Space");
                email = Child<Text>(root, "Email");
                password = Child<Text>(root, "Password");
                emailButton = Child<VRButton>(email.gameObject, "Select");
                passwordButton = Child<VRButton>(password.gameObject, "Select");

                SceneTable.Set(keyboard, "keyboardParameters", Array("KeyboardParameters", New("KeyboardParameters",
                    "id", "login",
                    "keysets", Array("KeyboardKeyset",
                        New("KeyboardKeyset", "displayName", "abc", "keyLayoutOffset", 0, "keyText", new[] { "a", "b", "c" }),
                        New("KeyboardKeyset", "displayName", "123", "keyLayoutOffset", 1, "keyText", new[] { "1", "2" })),
                    "persistentKeyset", New("KeyboardKeyset", "displayName", "", "keyLayoutOffset", 0, "keyText", new[] { "@" }))));
                SceneTable.Set(keyboard, "modeSelectionUI", New("KeyboardModeSelectionUI", "buttonList", modes, "buttons", Array("KeyboardModeSelectionButton",
                    New("KeyboardModeSelectionButton", "text", Child<Text>(modeButtons[0].gameObject, "Text")),
                    New("KeyboardModeSelectionButton", "text", Child<Text>(modeButtons[1].gameObject, "Text")))));
                SceneTable.Set(keyboard, "inputFields", Array("KeyboardInputField",
                    New("KeyboardInputField", "textField", email, "selectionButton", emailButton, "isPassword", false, "selectedObjects", new GameObject[0], "unselectedObjects", new GameObject[0], "currentText", ""),
                    New("KeyboardInputField", "textField", password, "selectionButton", passwordButton, "isPassword", true, "selectedObjects", new GameObject[0], "unselectedObjects", new GameObject[0], "currentText", "")));
                SceneTable.Set(keyboard, "lotusUI", New("KeyboardLotusUI", "root", lotus, "canvasGroup", lotus.AddComponent<CanvasGroup>(),
                    "deleteButton", delete, "spaceButton", space, "keypads", new[] { keypad }, "perisitantKeypad", persistent));
                SceneTable.Set(keyboard, "loginPanel", New("KeyboardLoginPanel", "loginButton", Child<VRButton>(root, "Login")));
                root.SetActive(true);
            });
            EngineLoop.Run(0.5f);

            Assert.Equal(new[] { "a", "b", "c" }, keypad.buttons.Select(b => b.text.text));
            Assert.Equal("abc", modes.GetButtons()[0].GetComponentInChildren<Text>().text);
            keypad.buttons[1].button.InvokeOnClick();
            persistent.buttons[0].button.InvokeOnClick();
            space.InvokeOnClick();
            keypad.buttons[0].button.InvokeOnClick();
            delete.InvokeOnClick();
            Assert.Equal("b@ ", Shown(email));

            // The digits keyset starts one key on: the first key is blank and locked.
            modes.ClickAButton(1);
            EngineLoop.Run(0.5f);
            Assert.Equal(new[] { "", "1", "2" }, keypad.buttons.Select(b => b.text.text));
            Assert.True(keypad.buttons[0].button.isLocked);

            // The password field shows its last character for a moment, then masks it; each field keeps its text.
            passwordButton.InvokeOnClick();
            keypad.buttons[1].button.InvokeOnClick();
            keypad.buttons[2].button.InvokeOnClick();
            EngineLoop.Step();
            Assert.Equal("•2", Shown(password));
            EngineLoop.Run(2);
            Assert.Equal("••", Shown(password));
            Assert.Equal(new[] { "b@ ", "12" }, keyboard.GetInputedText());
            emailButton.InvokeOnClick();
            keypad.buttons[1].button.InvokeOnClick();
            Assert.Equal(new[] { "b@ 1", "12" }, keyboard.GetInputedText());

            keyboard.ClearInputText();
            Assert.Equal(new[] { "", "" }, keyboard.GetInputedText());
        }
    }
}

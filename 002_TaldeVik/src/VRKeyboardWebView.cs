/*
 * Mirrors virtual keyboard input into a text field on the embedded page. It keeps a local copy of
 * the text, set by the framework's open-keyboard callback and cleared on close. Key, enter and
 * backspace signals edit that copy, and each change pushes the whole string with SetKeyboardText.
 * Signal subscriptions end with this object, and the framework callbacks are removed in OnDestroy.
 */
using TaldeVik.Keyboard;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UniRx;
using Zenject;

public class VRKeyboardWebView : MonoBehaviour
{
    [Inject]
    private KeyPressedSignal keyPressedSignal;

    [Inject]
    private EnterKeyPressedSignal enterKeyPressedSignal;

    [Inject]
    private BackspacePressedSignal backspacePressedSignal;

    /// <summary>
    /// Characters beyond this limit are dropped one at a time without notice.
    /// </summary>
    public int maxOutputChars = 30;
    private string currentText = string.Empty;

    private void Start()
    {
        keyPressedSignal.AsObservable.TakeUntilDestroy(this).Subscribe(TypeKey);
        enterKeyPressedSignal.AsObservable.TakeUntilDestroy(this).Subscribe(_ =>
        {
            this.EnterKey();

        });
        backspacePressedSignal.AsObservable.TakeUntilDestroy(this).Subscribe(_ =>
        {
            this.BackspaceKey();

        });

        CinemaFramework.Instance.OpenKeyboardCallback += InstanceOnOpenKeyboardCallback ;
        CinemaFramework.Instance.CloseKeyboardCallback += InstanceOnCloseKeyboardCallback;
    }

    private void InstanceOnCloseKeyboardCallback()
    {
        currentText = string.Empty;
    }

    private void InstanceOnOpenKeyboardCallback(string s)
    {
        currentText = s;
    }

    private void OnDestroy()
    {
        CinemaFramework.Instance.OpenKeyboardCallback -= InstanceOnOpenKeyboardCallback;
        CinemaFramework.Instance.CloseKeyboardCallback -= InstanceOnCloseKeyboardCallback;
    }

    private void BackspaceKey()
    {
        // Empty text is left alone and no update is sent.
        if (currentText.Length >= 1)
        {
            currentText = currentText.Remove(currentText.Length - 1, 1);
            CinemaFramework.Instance.SetKeyboardText(currentText) ;
        }
    }

    private void EnterKey()
    {
        // Closes the keyboard with false, then clears the local copy directly instead of waiting
        // for the close callback.
        CinemaFramework.Instance.CloseKeyboard(false);
        InstanceOnCloseKeyboardCallback();
    }

    private void TypeKey(string value)
    {
        // Multi-character values are typed one character at a time. For example, with 29
        // characters and a limit of 30, "ab" adds only "a".
        char[] chars = value.ToCharArray();
        for (int i = 0; i < chars.Length; ++i)
        {
            TypeKey(chars[i]);
        }
    }

    private void TypeKey(char key)
    {
        if (currentText.Length < maxOutputChars)
        {
            currentText += key;
            CinemaFramework.Instance.SetKeyboardText(currentText);
        }
    }

}

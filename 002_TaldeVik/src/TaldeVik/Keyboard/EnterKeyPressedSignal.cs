/*
 * Declares a Zenject signal announcing that the keyboard's enter key was pressed.
 */
namespace TaldeVik.Keyboard {
	public class EnterKeyPressedSignal : Zenject.Signal<EnterKeyPressedSignal> {}
}

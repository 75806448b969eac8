/*
 * Declares a payload-free Zenject signal announcing that the keyboard was dismissed.
 */
namespace TaldeVik.Keyboard {
	public class KeyboardDismissedSignal : Zenject.Signal<KeyboardDismissedSignal> {}
}

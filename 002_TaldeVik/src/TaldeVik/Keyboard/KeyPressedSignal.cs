/*
 * Declares a Zenject signal announcing a key press, carrying the text the key types.
 */
namespace TaldeVik.Keyboard {
	public class KeyPressedSignal : Zenject.Signal<KeyPressedSignal, string> {}
}

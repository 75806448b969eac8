/*
 * Declares a payload-free Zenject signal announcing a backspace key press.
 */
namespace TaldeVik.Keyboard {
	public class BackspacePressedSignal : Zenject.Signal<BackspacePressedSignal> {}
}

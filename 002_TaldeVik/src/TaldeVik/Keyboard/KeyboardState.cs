/*
 * Holds shared observable flags for uppercase and symbol modes, both starting off.
 */
using UnityEngine;
using UniRx;

namespace TaldeVik.Keyboard {
	public class KeyboardState : MonoBehaviour {
		public BoolReactiveProperty IsUppercase = new BoolReactiveProperty(false);
		public BoolReactiveProperty IsSymbols = new BoolReactiveProperty(false);
	}
}

/*
 * The base of the keyboard parts (VRKeyboardBase, VRKeyboardButton): a component on the keyboard's
 * objects. The parts keep their own state, so it holds nothing of its own.
 */
using UnityEngine;

namespace Almedex.VRKeyboard {
    public class VRKeyboardData : MonoBehaviour {
    }
}

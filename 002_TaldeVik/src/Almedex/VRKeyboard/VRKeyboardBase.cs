/*
 * Gives keyboard parts a click callback that receives a key's text, plus an Initialized flag.
 */
using UnityEngine;

namespace Almedex.VRKeyboard {
    public class VRKeyboardBase : VRKeyboardData {
        public VRKeyboardBtnClick OnVRKeyboardBtnClick;
        protected bool Initialized;

        public delegate void VRKeyboardBtnClick(string value);
    }
}

/*
 * Turns a button on or off for the gaze and the pointer: a disabled button stays visible but
 * cannot be clicked.
 */
using UnityEngine.UI;

namespace TaldeVik
{
    public static class ButtonExtensions
    {
        public static void Enable(this Button button)
        {
            button.interactable = true;
        }

        public static void Disable(this Button button)
        {
            button.interactable = false;
        }
    }
}

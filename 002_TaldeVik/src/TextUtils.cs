/*
 * Sets a UI Text's string and does nothing when the Text reference is null.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextUtils
{
    public static void SetText(Text textUI, string text)
    {
        if (textUI != null)
        {
            textUI.text = text;
        }
    }
}

/*
 * Text helpers for the UI: Colorize wraps a text in a rich-text color tag, so a Text shows it in
 * that color.
 */
using UnityEngine;

namespace TaldeVik.Core
{
    public static class StringUtils
    {
        public static string Colorize(string text, Color color)
        {
            return "<color=#" + ColorUtility.ToHtmlStringRGB(color) + ">" + text + "</color>";
        }
    }
}

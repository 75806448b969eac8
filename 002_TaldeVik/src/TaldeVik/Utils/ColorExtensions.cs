/*
 * Colour helpers: ParseColor reads a team colour given as an HTML colour ("#RRGGBB" or a name) or as
 * bare hex digits ("RRGGBB"); a string that is no colour gives white.
 */
using UnityEngine;

namespace TaldeVik.Utils
{
    public static class ColorExtensions
    {
        public static Color ParseColor(this string colorString)
        {
            Color color;
            if (string.IsNullOrEmpty(colorString))
            {
                return Color.white;
            }

            if (ColorUtility.TryParseHtmlString(colorString, out color) || ColorUtility.TryParseHtmlString("#" + colorString, out color))
            {
                return color;
            }

            return Color.white;
        }
    }
}

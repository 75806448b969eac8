/*
 * The app's own named colors, beside Unity's Color constants.
 */
using UnityEngine;

namespace TaldeVik.Core
{
    public static class TaldeVikColor
    {
        public static readonly Color Orange = new Color(1f, 0.5f, 0f, 1f);
    }
}

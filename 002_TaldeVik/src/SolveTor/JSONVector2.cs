/*
 * Serializable 2D vector with implicit conversions to and from Vector2, and to and from a
 * comma-separated string written and read with the invariant culture.
 */
using UnityEngine;
using Newtonsoft.Json;
using System.Globalization;

namespace SolveTor
{
    [System.Serializable]
    public class JSONVector2
    {
        public float x, y;

        public JSONVector2() { }

        public static implicit operator UnityEngine.Vector2(JSONVector2 jsonVector)
        {
            return new Vector2(jsonVector.x, jsonVector.y);
        }

        public static implicit operator JSONVector2(UnityEngine.Vector2 vector)
        {
            JSONVector2 jsonVector = new JSONVector2();
            jsonVector.x = vector.x;
            jsonVector.y = vector.y;

            return jsonVector;
        }

        /// <summary>
        /// Example: (1.5, -2) becomes "1.5,-2" in any locale; a null instance throws.
        /// </summary>
        public static implicit operator string(JSONVector2 jsonVector)
        {
            return jsonVector.x.ToString(CultureInfo.InvariantCulture) + "," + jsonVector.y.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Inverse of the string form: "1.5,-2" gives (1.5, -2). Parts after the second comma are
        /// ignored, fewer than two parts throws IndexOutOfRangeException, and a bad number throws
        /// FormatException.
        /// </summary>
        public static implicit operator JSONVector2(string data)
        {
            var splitString = data.Split(',');
            var jsonVector = new JSONVector2();

            jsonVector.x = float.Parse(splitString[0], CultureInfo.InvariantCulture);
            jsonVector.y = float.Parse(splitString[1], CultureInfo.InvariantCulture);

            return jsonVector;
        }
    }
}

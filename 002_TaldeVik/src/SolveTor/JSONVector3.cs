/*
 * Serializable 3D vector with implicit conversions to and from Vector3; each conversion builds a
 * new object.
 */
using UnityEngine;

namespace SolveTor
{
    [System.Serializable]
    public class JSONVector3
    {
        public float x, y, z;

        public JSONVector3() { }

        public static implicit operator UnityEngine.Vector3(JSONVector3 jsonVector)
        {
            return new Vector3(jsonVector.x, jsonVector.y, jsonVector.z);
        }

        public static implicit operator JSONVector3(UnityEngine.Vector3 vector)
        {
            JSONVector3 jsonVector = new JSONVector3();
            jsonVector.x = vector.x;
            jsonVector.y = vector.y;
            jsonVector.z = vector.z;

            return jsonVector;
        }

        /// <summary>
        /// Formats with the current culture and has no parsing counterpart; for example (1, 2.5, 0)
        /// gives "(1,2.5,0)" under a culture that uses a dot for decimals.
        /// </summary>
        public override string ToString()
        {
            return string.Format("({0},{1},{2})", x,y,z);
        }
    }
}

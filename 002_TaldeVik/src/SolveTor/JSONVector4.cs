/*
 * Serializable 4D vector with implicit conversions to and from Vector4 that copy x, y, z and w one
 * by one. Unlike JSONVector2 it has no string form, and converting a null instance to Vector4
 * throws NullReferenceException.
 */
using UnityEngine;

namespace SolveTor
{
    [System.Serializable]
    public class JSONVector4
    {
        public float x, y, z, w;

        public JSONVector4() { }

        public static implicit operator UnityEngine.Vector4(JSONVector4 jsonVector)
        {
            return new Vector4(jsonVector.x, jsonVector.y, jsonVector.z, jsonVector.w);
        }

        public static implicit operator JSONVector4(UnityEngine.Vector4 vector)
        {
            JSONVector4 jsonVector = new JSONVector4();
            jsonVector.x = vector.x;
            jsonVector.y = vector.y;
            jsonVector.z = vector.z;
            jsonVector.w = vector.w;

            return jsonVector;
        }
    }
}

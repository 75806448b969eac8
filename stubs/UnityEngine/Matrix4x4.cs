// Stand-in for UnityEngine.Matrix4x4: a 4x4 matrix (row, column) with a rotation matrix made from a
// Quaternion, the inverse and the transform of a point by the upper 3x4 part.
namespace UnityEngine
{
    public struct Matrix4x4
    {
        float[,] m;

        float Get(int r, int c)
        {
            return m == null ? (r == c ? 1f : 0f) : m[r, c];
        }

        public static Matrix4x4 Rotate(Quaternion q)
        {
            var x = q * Vector3.right;
            var y = q * Vector3.up;
            var z = q * Vector3.forward;
            var result = new Matrix4x4 { m = new float[4, 4] };
            result.m[0, 0] = x.x; result.m[1, 0] = x.y; result.m[2, 0] = x.z;
            result.m[0, 1] = y.x; result.m[1, 1] = y.y; result.m[2, 1] = y.z;
            result.m[0, 2] = z.x; result.m[1, 2] = z.y; result.m[2, 2] = z.z;
            result.m[3, 3] = 1f;
            return result;
        }

        /// <summary>The inverse by Gauss-Jordan elimination (the identity's copy when singular).</summary>
        public Matrix4x4 inverse
        {
            get
            {
                var a = new float[4, 8];
                for (var r = 0; r < 4; r++)
                {
                    for (var c = 0; c < 4; c++) a[r, c] = Get(r, c);
                    a[r, r + 4] = 1f;
                }
                for (var col = 0; col < 4; col++)
                {
                    var pivot = col;
                    for (var r = col + 1; r < 4; r++) if (Mathf.Abs(a[r, col]) > Mathf.Abs(a[pivot, col])) pivot = r;
                    if (Mathf.Abs(a[pivot, col]) < 1e-12f) return new Matrix4x4();
                    for (var c = 0; c < 8; c++) { var t = a[col, c]; a[col, c] = a[pivot, c]; a[pivot, c] = t; }
                    var d = a[col, col];
                    for (var c = 0; c < 8; c++) a[col, c] /= d;
                    for (var r = 0; r < 4; r++)
                    {
                        if (r == col) continue;
                        var f = a[r, col];
                        for (var c = 0; c < 8; c++) a[r, c] -= f * a[col, c];
                    }
                }
                var result = new Matrix4x4 { m = new float[4, 4] };
                for (var r = 0; r < 4; r++) for (var c = 0; c < 4; c++) result.m[r, c] = a[r, c + 4];
                return result;
            }
        }

        public Vector3 MultiplyPoint3x4(Vector3 p)
        {
            return new Vector3(
                Get(0, 0) * p.x + Get(0, 1) * p.y + Get(0, 2) * p.z + Get(0, 3),
                Get(1, 0) * p.x + Get(1, 1) * p.y + Get(1, 2) * p.z + Get(1, 3),
                Get(2, 0) * p.x + Get(2, 1) * p.y + Get(2, 2) * p.z + Get(2, 3));
        }
    }
}

// Stand-in for the Unity engine's Matrix4x4: a 4x4 float matrix indexed [row, column], stored column-major like Unity.
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public struct Matrix4x4
    {
        [InlineArray(16)]
        struct Cells
        {
            float e;
        }

        Cells m;

        public float this[int row, int column]
        {
            get { return m[row + column * 4]; }
            set { m[row + column * 4] = value; }
        }

        public static Matrix4x4 zero { get { return new Matrix4x4(); } }

        public static Matrix4x4 identity
        {
            get
            {
                Matrix4x4 r = new Matrix4x4();
                r[0, 0] = r[1, 1] = r[2, 2] = r[3, 3] = 1f;
                return r;
            }
        }

        public void SetRow(int row, Vector4 v)
        {
            this[row, 0] = v.x;
            this[row, 1] = v.y;
            this[row, 2] = v.z;
            this[row, 3] = v.w;
        }

        // Translation * rotation * scale.
        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            Matrix4x4 r = identity;
            Vector3[] cols = { q * Vector3.right * s.x, q * Vector3.up * s.y, q * Vector3.forward * s.z, pos };
            for (int c = 0; c < 4; c++)
            {
                r[0, c] = cols[c].x;
                r[1, c] = cols[c].y;
                r[2, c] = cols[c].z;
            }
            return r;
        }

        // OpenGL-style orthographic projection (z mapped to -1..1), as Unity builds it.
        public static Matrix4x4 Ortho(float left, float right, float bottom, float top, float zNear, float zFar)
        {
            Matrix4x4 r = identity;
            r[0, 0] = 2f / (right - left);
            r[1, 1] = 2f / (top - bottom);
            r[2, 2] = -2f / (zFar - zNear);
            r[0, 3] = -(right + left) / (right - left);
            r[1, 3] = -(top + bottom) / (top - bottom);
            r[2, 3] = -(zFar + zNear) / (zFar - zNear);
            return r;
        }

        public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
        {
            Matrix4x4 r = new Matrix4x4();
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    r[i, j] = a[i, 0] * b[0, j] + a[i, 1] * b[1, j] + a[i, 2] * b[2, j] + a[i, 3] * b[3, j];
            return r;
        }
    }
}

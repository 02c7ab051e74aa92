// Stand-in for Managed DirectX's maths (Microsoft.DirectX): Vector3 and Matrix do their real arithmetic,
// handed on to System.Numerics (row vectors, as Direct3D).
using System;
using N = System.Numerics;

namespace Microsoft.DirectX
{
    [Serializable]
    public struct Vector3
    {
        public float X, Y, Z;

        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        internal N.Vector3 Numeric
        {
            get { return new N.Vector3(X, Y, Z); }
        }

        internal static Vector3 Of(N.Vector3 v)
        {
            return new Vector3(v.X, v.Y, v.Z);
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return Of(a.Numeric + b.Numeric);
        }

        public static Vector3 Scale(Vector3 v, float scale)
        {
            return Of(v.Numeric * scale);
        }

        public float Length()
        {
            return Numeric.Length();
        }

        /// <summary>The point v transformed by m (w divided out).</summary>
        public static Vector3 TransformCoordinate(Vector3 v, Matrix m)
        {
            return Of(N.Vector3.Transform(v.Numeric, m.M));
        }
    }

    [Serializable]
    public struct Matrix
    {
        /// <summary>
        /// The elements are kept in an internal System.Numerics matrix, where Managed DirectX's
        /// Matrix exposes them as public fields M11 to M44.
        /// </summary>
        internal N.Matrix4x4 M;

        internal Matrix(N.Matrix4x4 m)
        {
            M = m;
        }

        public static Matrix Identity
        {
            get { return new Matrix(N.Matrix4x4.Identity); }
        }

        public static Matrix operator *(Matrix a, Matrix b)
        {
            return new Matrix(a.M * b.M);
        }

        public static Matrix RotationYawPitchRoll(float yaw, float pitch, float roll)
        {
            return new Matrix(N.Matrix4x4.CreateFromYawPitchRoll(yaw, pitch, roll));
        }

        public static Matrix RotationAxis(Vector3 axis, float angle)
        {
            return new Matrix(N.Matrix4x4.CreateFromAxisAngle(N.Vector3.Normalize(axis.Numeric), angle));
        }

        public static Matrix Translation(float x, float y, float z)
        {
            return new Matrix(N.Matrix4x4.CreateTranslation(x, y, z));
        }

        /// <summary>A left-handed perspective projection.</summary>
        public static Matrix PerspectiveFovLH(float fieldOfViewY, float aspectRatio, float znearPlane, float zfarPlane)
        {
            float y = 1f / (float)Math.Tan(fieldOfViewY / 2), depth = zfarPlane / (zfarPlane - znearPlane);
            return new Matrix(new N.Matrix4x4(y / aspectRatio, 0, 0, 0, 0, y, 0, 0, 0, 0, depth, 1, 0, 0, -znearPlane * depth, 0));
        }
    }
}

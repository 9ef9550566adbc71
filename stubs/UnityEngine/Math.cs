// Stand-in for the Unity engine, which can't be had here: vectors, rotations, colours and rects,
// with Unity's conventions (degrees, left-handed, Euler angles applied z, then x, then y).
using System;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static float Distance(Vector3 a, Vector3 b)
        {
            return (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z));
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }
    }

    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        /// <summary>
        /// The rotation about y times the one about x times the one about z, in degrees.
        /// </summary>
        public static Quaternion Euler(float x, float y, float z)
        {
            double l_Half = Math.PI / 360;
            double cx = Math.Cos(x * l_Half), sx = Math.Sin(x * l_Half);
            double cy = Math.Cos(y * l_Half), sy = Math.Sin(y * l_Half);
            double cz = Math.Cos(z * l_Half), sz = Math.Sin(z * l_Half);
            return new Quaternion(
                (float)(cy * sx * cz + sy * cx * sz),
                (float)(sy * cx * cz - cy * sx * sz),
                (float)(cy * cx * sz - sy * sx * cz),
                (float)(cy * cx * cz + sy * sx * sz));
        }

        /// <summary>
        /// The angles that Euler takes back, each in 0..360.
        /// </summary>
        public Vector3 eulerAngles
        {
            get
            {
                double l_SinX = Math.Max(-1, Math.Min(1, 2 * (w * x - y * z)));
                double l_Y = Math.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y));
                double l_Z = Math.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z));
                if (Math.Abs(l_SinX) > 0.99999)
                {
                    // Pitch at ±90 degrees: yaw and roll turn about one axis, so all of it is yaw.
                    l_Y = Math.Atan2(2 * (w * y - x * z), 1 - 2 * (y * y + z * z));
                    l_Z = 0;
                }
                return new Vector3(Degrees(Math.Asin(l_SinX)), Degrees(l_Y), Degrees(l_Z));
            }
        }

        private static float Degrees(double p_Radians)
        {
            return (float)((p_Radians * 180 / Math.PI % 360 + 360) % 360);
        }

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            // t = 2 (q.xyz x v); v' = v + w t + q.xyz x t
            float tx = 2 * (q.y * v.z - q.z * v.y);
            float ty = 2 * (q.z * v.x - q.x * v.z);
            float tz = 2 * (q.x * v.y - q.y * v.x);
            return new Vector3(
                v.x + q.w * tx + q.y * tz - q.z * ty,
                v.y + q.w * ty + q.z * tx - q.x * tz,
                v.z + q.w * tz + q.x * ty - q.y * tx);
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;

        public Color(float r, float g, float b)
        {
            this.r = r;
            this.g = g;
            this.b = b;
        }
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }
}

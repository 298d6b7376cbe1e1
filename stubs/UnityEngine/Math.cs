// Engine stand-in (not Unity): vectors, colours, rotations, rectangles and the maths helpers that src/ uses.
using System;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
        /// <summary>
        /// Compares coordinates exactly, unlike Unity, whose equality treats vectors closer than a
        /// tiny epsilon as equal.
        /// </summary>
        public static bool operator ==(Vector2 lhs, Vector2 rhs) { return lhs.x == rhs.x && lhs.y == rhs.y; }
        public static bool operator !=(Vector2 lhs, Vector2 rhs) { return !(lhs == rhs); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }

        public override string ToString() { return "(" + x + ", " + y + ")"; }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        internal static Vector3 Add(Vector3 a, Vector3 b, float factor)
        {
            return new Vector3(a.x + b.x * factor, a.y + b.y * factor, a.z + b.z * factor);
        }

        public override string ToString() { return "(" + x + ", " + y + ", " + z + ")"; }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b) : this(r, g, b, 1f) { }
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    /// <summary>Kept as its Euler angles: nothing is rendered, so only the angles asked for matter.</summary>
    public struct Quaternion
    {
        internal Vector3 eulerAngles;

        public static Quaternion Euler(float x, float y, float z) { return new Quaternion { eulerAngles = new Vector3(x, y, z) }; }
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public static class Mathf
    {
        public static float Abs(float f) { return Math.Abs(f); }
        public static float Floor(float f) { return (float)Math.Floor(f); }

        /// <summary>Smooth gradient noise in [0, 1], repeatable for the same point.</summary>
        public static float PerlinNoise(float x, float y)
        {
            int x0 = (int)Math.Floor(x), y0 = (int)Math.Floor(y);
            float fx = x - x0, fy = y - y0;
            float u = Fade(fx), v = Fade(fy);
            float a = Lerp(Grad(x0, y0, fx, fy), Grad(x0 + 1, y0, fx - 1, fy), u);
            float b = Lerp(Grad(x0, y0 + 1, fx, fy - 1), Grad(x0 + 1, y0 + 1, fx - 1, fy - 1), u);
            // The result is clamped to [0, 1], unlike Unity, whose PerlinNoise can return values
            // slightly below 0 or above 1.
            return Math.Clamp(Lerp(a, b, v) * 0.7071f + 0.5f, 0f, 1f);
        }

        static float Fade(float t) { return t * t * t * (t * (t * 6 - 15) + 10); }
        static float Lerp(float a, float b, float t) { return a + (b - a) * t; }

        static float Grad(int ix, int iy, float dx, float dy)
        {
            uint h = (uint)(ix * 374761393 + iy * 668265263);
            h = (h ^ (h >> 13)) * 1274126177;
            double angle = (h & 0xffff) / 65536.0 * 2 * Math.PI;
            return (float)(Math.Cos(angle) * dx + Math.Sin(angle) * dy);
        }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        public static float Range(float min, float max) { return min + (float)random.NextDouble() * (max - min); }

        /// <summary>As Unity's: max is exclusive, and min is returned when max is not above it.</summary>
        public static int Range(int min, int max) { return max <= min ? min : random.Next(min, max); }

        public static float value { get { return (float)random.NextDouble(); } }
    }
}

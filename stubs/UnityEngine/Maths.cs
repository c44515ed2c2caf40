// Stand-in for the game engine's UnityEngine API: Vector2, Vector3, Color, ColorUtility, Mathf, Random.
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero { get { return new Vector2(0f, 0f); } }
        public static Vector2 one { get { return new Vector2(1f, 1f); } }
        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
        public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
        public static Vector2 operator *(float d, Vector2 a) { return new Vector2(a.x * d, a.y * d); }
        /// <summary>
        /// Components are compared exactly here, while Unity's Vector2 equality treats vectors that
        /// differ by a tiny amount as equal.
        /// </summary>
        public static bool operator ==(Vector2 a, Vector2 b) { return a.x == b.x && a.y == b.y; }
        public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }
        public override bool Equals(object other) { return other is Vector2 && this == (Vector2)other; }
        public override int GetHashCode() { return x.GetHashCode() ^ y.GetHashCode() << 2; }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2})", x, y); }
    }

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

        public Vector3(float x, float y) : this(x, y, 0f)
        {
        }

        public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
        public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
        public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator *(float d, Vector3 a) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        /// <summary>
        /// Components are compared exactly here, while Unity's Vector3 equality treats vectors that
        /// differ by a tiny amount as equal.
        /// </summary>
        public static bool operator ==(Vector3 a, Vector3 b) { return a.x == b.x && a.y == b.y && a.z == b.z; }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
        public override bool Equals(object other) { return other is Vector3 && this == (Vector3)other; }
        public override int GetHashCode() { return x.GetHashCode() ^ y.GetHashCode() << 2 ^ z.GetHashCode() >> 2; }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z); }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public Color(float r, float g, float b) : this(r, g, b, 1f)
        {
        }

        public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
    }

    public static class ColorUtility
    {
        // "#RGB", "#RGBA", "#RRGGBB" or "#RRGGBBAA".
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = new Color(0f, 0f, 0f, 1f);
            // Any string without a leading '#' fails here, whereas Unity also accepts named colors
            // such as "red".
            if (htmlString == null || !htmlString.StartsWith("#"))
            {
                return false;
            }
            string hex = htmlString.Substring(1);
            if (hex.Length == 3 || hex.Length == 4)
            {
                string longer = "";
                foreach (char c in hex)
                {
                    longer += new string(c, 2);
                }
                hex = longer;
            }
            uint v;
            if (hex.Length != 6 && hex.Length != 8 || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out v))
            {
                return false;
            }
            if (hex.Length == 6)
            {
                v = v << 8 | 0xff;
            }
            color = new Color((v >> 24) / 255f, (v >> 16 & 0xff) / 255f, (v >> 8 & 0xff) / 255f, (v & 0xff) / 255f);
            return true;
        }
    }

    public static class Mathf
    {
        public static float Abs(float f) { return Math.Abs(f); }
        public static int Abs(int value) { return Math.Abs(value); }
        public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
        public static float Round(float f) { return (float)Math.Round(f); }
        public static int RoundToInt(float f) { return (int)Math.Round(f); }
        public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
        public static int Clamp(int value, int min, int max) { return value < min ? min : value > max ? max : value; }
        public static float Clamp01(float value) { return Clamp(value, 0f, 1f); }
        public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }

        public static float MoveTowards(float current, float target, float maxDelta)
        {
            return Math.Abs(target - current) <= maxDelta ? target : current + Math.Sign(target - current) * maxDelta;
        }
    }

    public static class Random
    {
        /// <summary>
        /// The fixed seed 0 makes every run give the same sequence, unlike Unity, which seeds its
        /// generator with a varying value at startup.
        /// </summary>
        static System.Random rng = new System.Random(0);

        public static void InitState(int seed)
        {
            rng = new System.Random(seed);
        }

        /// <summary>
        /// NextDouble never reaches 1, so this lies in [0, 1), while Unity's value can also return
        /// 1.
        /// </summary>
        public static float value { get { return (float)rng.NextDouble(); } }

        public static int Range(int minInclusive, int maxExclusive)
        {
            return maxExclusive <= minInclusive ? minInclusive : rng.Next(minInclusive, maxExclusive);
        }

        public static float Range(float minInclusive, float maxInclusive)
        {
            // Because value never reaches 1, the maximum is never returned, unlike Unity, where
            // both ends are inclusive.
            return minInclusive + value * (maxInclusive - minInclusive);
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (v.magnitude <= 1f)
                    {
                        return v;
                    }
                }
            }
        }
    }
}

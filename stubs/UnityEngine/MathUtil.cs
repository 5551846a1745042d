// Stand-in for the Unity engine: Mathf, Rect, RectOffset and a deterministic Random.
using System;
using System.Globalization;

namespace UnityEngine
{
    public static class Mathf
    {
        public const float Infinity = float.PositiveInfinity;
        public const float Deg2Rad = (float)Math.PI / 180f;
        public const float Rad2Deg = 180f / (float)Math.PI;

        public static float Abs(float f) { return Math.Abs(f); }
        public static int Abs(int i) { return Math.Abs(i); }
        public static float Min(float a, float b) { return a < b ? a : b; }
        public static int Min(int a, int b) { return a < b ? a : b; }
        public static float Max(float a, float b) { return a > b ? a : b; }
        public static int Max(int a, int b) { return a > b ? a : b; }
        public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
        public static float Floor(float f) { return (float)Math.Floor(f); }
        public static int FloorToInt(float f) { return (int)Math.Floor(f); }

        // Halves round to even, as Unity's.
        public static int RoundToInt(float f) { return (int)Math.Round(f); }

        public static float Clamp01(float value) { return Math.Clamp(value, 0f, 1f); }

        public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }

        public static bool Approximately(float a, float b)
        {
            return Math.Abs(b - a) < Math.Max(1E-06f * Math.Max(Math.Abs(a), Math.Abs(b)), float.Epsilon * 8f);
        }
    }

    public struct Rect
    {
        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y)
        {
        }

        public float x { get; set; }
        public float y { get; set; }
        public float width { get; set; }
        public float height { get; set; }
        public Vector2 size { get { return new Vector2(width, height); } }
        public Vector2 center { get { return new Vector2(x + width * 0.5f, y + height * 0.5f); } }
        /// <summary>
        /// With a negative width the stub's xMin and xMax are swapped back into order, unlike
        /// Unity, where xMin is always x and xMax always x + width: for x 10 and width -4, this
        /// gives 6 and 10, and Unity gives 10 and 6. yMin and yMax, and so min and max, differ in
        /// the same way for a negative height.
        /// </summary>
        public float xMin { get { return Math.Min(x, x + width); } }
        public float yMin { get { return Math.Min(y, y + height); } }
        public float xMax { get { return Math.Max(x, x + width); } }
        public float yMax { get { return Math.Max(y, y + height); } }
        public Vector2 min { get { return new Vector2(xMin, yMin); } }
        public Vector2 max { get { return new Vector2(xMax, yMax); } }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})",
                x, y, width, height);
        }
    }

    [Serializable]
    public class RectOffset
    {
        public int left;
        public int right;
        public int top;
        public int bottom;

        public RectOffset()
        {
        }

        public RectOffset(int left, int right, int top, int bottom)
        {
            this.left = left;
            this.right = right;
            this.top = top;
            this.bottom = bottom;
        }
    }

    /// Deterministic for a seed (xorshift128); seeded from the clock until InitState is called.
    public static class Random
    {
        private static uint mS0, mS1, mS2, mS3;
        private static bool mSeeded;

        /// <summary>
        /// Unity fills its generator state from the seed in another way, so a given seed yields a
        /// different sequence here than in Unity.
        /// </summary>
        public static void InitState(int seed)
        {
            // splitmix64 spreads the seed over the four state words.
            ulong z = (ulong)(uint)seed;
            mS0 = Mix(ref z);
            mS1 = Mix(ref z);
            mS2 = Mix(ref z);
            mS3 = Mix(ref z);
            if ((mS0 | mS1 | mS2 | mS3) == 0)
            {
                mS0 = 1;
            }
            mSeeded = true;
        }

        private static uint Mix(ref ulong z)
        {
            z += 0x9E3779B97F4A7C15UL;
            ulong v = z;
            v = (v ^ (v >> 30)) * 0xBF58476D1CE4E5B9UL;
            v = (v ^ (v >> 27)) * 0x94D049BB133111EBUL;
            return (uint)((v ^ (v >> 31)) >> 16);
        }

        private static uint Next()
        {
            if (!mSeeded)
            {
                InitState(Environment.TickCount);
            }
            uint t = mS0 ^ (mS0 << 11);
            mS0 = mS1;
            mS1 = mS2;
            mS2 = mS3;
            mS3 = mS3 ^ (mS3 >> 19) ^ t ^ (t >> 8);
            return mS3;
        }

        /// In [0, 1], both ends included.
        public static float value { get { return (Next() & 0x7FFFFF) / (float)0x7FFFFF; } }

        /// In [min, max], both ends included.
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        /// In [min, max), max excluded; min when max <= min.
        public static int Range(int min, int max)
        {
            if (max <= min)
            {
                return min;
            }
            return (int)(min + (long)(Next() % (uint)((long)max - min)));
        }
    }
}

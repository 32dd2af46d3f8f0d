// Stand-in for UnityEngine.Random (Unity's engine is not available here): the members the game calls, with Unity's semantics.
using System;

namespace UnityEngine
{
    // One generator for the whole game; InitState reseeds it so that a run can be repeated.
    public static class Random
    {
        private static readonly object sync = new object();
        private static System.Random generator = new System.Random();

        // 2^24 steps: every value in [0, 1] is exactly representable as a float.
        private const int Steps = 1 << 24;

        public static void InitState(int seed)
        {
            lock (sync)
            {
                generator = new System.Random(seed);
            }
        }

        // In [0, 1], both ends included.
        public static float value
        {
            get
            {
                lock (sync)
                {
                    return generator.Next(Steps + 1) / (float)Steps;
                }
            }
        }

        // In [min, max], both ends included.
        public static float Range(float min, float max)
        {
            float t = value;
            return max * t + min * (1f - t);
        }

        // In [min, max): max is excluded, and min is returned when min == max. With max < min, in (max, min].
        public static int Range(int min, int max)
        {
            if (min == max)
            {
                return min;
            }
            long span = (long)max - min;
            long width = Math.Abs(span);
            long offset;
            lock (sync)
            {
                offset = width <= int.MaxValue
                    ? generator.Next((int)width)
                    : Math.Min((long)(generator.NextDouble() * width), width - 1);
            }
            return span > 0 ? (int)(min + offset) : (int)(min - offset);
        }
    }
}

// Stand-in for UnityEngine.Random (Unity's engine is not available here): the members the game calls, with Unity's semantics.
using System;

namespace UnityEngine
{
    // One generator for the whole game; InitState reseeds it so that a run can be repeated.
    public static class Random
    {
        private static readonly object s_Lock = new object();
        private static System.Random s_Generator = new System.Random();

        // 2^24 steps: every value in [0, 1] is exactly representable as a float.
        private const int kSteps = 1 << 24;

        public static void InitState(int seed)
        {
            lock (s_Lock)
            {
                s_Generator = new System.Random(seed);
            }
        }

        // In [0, 1], both ends included.
        public static float value
        {
            get
            {
                lock (s_Lock)
                {
                    return s_Generator.Next(kSteps + 1) / (float)kSteps;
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
            lock (s_Lock)
            {
                offset = width <= int.MaxValue
                    ? s_Generator.Next((int)width)
                    : Math.Min((long)(s_Generator.NextDouble() * width), width - 1);
            }
            return span > 0 ? (int)(min + offset) : (int)(min - offset);
        }
    }
}

// Stand-in for UnityEngine's Random: one global xorshift128 generator; InitState makes the sequence repeatable.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static uint s0, s1, s2, s3;

        static Random() { InitState(Environment.TickCount); }

        public static void InitState(int seed)
        {
            s0 = (uint)seed;
            s1 = s0 * 1812433253u + 1u;
            s2 = s1 * 1812433253u + 1u;
            s3 = s2 * 1812433253u + 1u;
        }

        private static uint Next()
        {
            uint t = s0 ^ (s0 << 11);
            s0 = s1; s1 = s2; s2 = s3;
            s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
            return s3;
        }

        // 0 and 1 both included.
        public static float value { get { return (Next() & 0x7FFFFFu) / (float)0x7FFFFF; } }

        // min and max both included.
        public static float Range(float min, float max) { return min + (max - min) * value; }

        // min included, max excluded; when max < min the result lies in (max, min]; equal bounds give min.
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            long span = (long)max - min;
            if (span > 0) return (int)(min + (long)(Next() % (ulong)span));
            return (int)(min - (long)(Next() % (ulong)(-span)));
        }
    }
}

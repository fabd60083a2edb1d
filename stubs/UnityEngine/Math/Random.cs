// Stand-in for UnityEngine.Random: a seedable xorshift128 generator (int Range max exclusive, float Range and value inclusive).
// It restarts from a fixed seed at each new world, so runs and tests are repeatable.
using System;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Random
    {
        private const int DefaultSeed = 12345;
        private static uint s0, s1, s2, s3;

        static Random()
        {
            InitState(DefaultSeed);
        }

        [LoopHook(LoopPhase.Reset)]
        private static void ResetWorld()
        {
            InitState(DefaultSeed);
        }

        public static void InitState(int seed)
        {
            // Spread the seed over the four words with a splitmix step each.
            ulong z = (ulong)(uint)seed;
            uint Next()
            {
                z += 0x9E3779B97F4A7C15UL;
                ulong v = z;
                v = (v ^ (v >> 30)) * 0xBF58476D1CE4E5B9UL;
                v = (v ^ (v >> 27)) * 0x94D049BB133111EBUL;
                return (uint)(v ^ (v >> 31));
            }
            s0 = Next();
            s1 = Next();
            s2 = Next();
            s3 = Next() | 1u;
        }

        private static uint NextUInt()
        {
            uint t = s0 ^ (s0 << 11);
            s0 = s1;
            s1 = s2;
            s2 = s3;
            s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
            return s3;
        }

        public static float value => (float)(NextUInt() / (double)uint.MaxValue);

        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * value;
        }

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            if (maxExclusive < minInclusive) return maxExclusive + 1 + (int)(NextUInt() % (uint)(minInclusive - maxExclusive));
            return minInclusive + (int)(NextUInt() % (uint)(maxExclusive - minInclusive));
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                float angle = value * Mathf.PI * 2f;
                float radius = (float)Math.Sqrt(value);
                return new Vector2((float)Math.Cos(angle) * radius, (float)Math.Sin(angle) * radius);
            }
        }
    }
}

using System;
using System.Collections.Generic;

namespace Veltetor
{
    public static class MathUtils
    {
        public static readonly Random Random = new Random();

        /// <summary>
        /// A repeatable number sequence: each Next(value) gives the value that follows it,
        /// always in [0, 2^31), so client and server derive the same numbers from one seed.
        /// </summary>
        public static class Seed
        {
            public static int Next(int value)
            {
                return (int)((1103515245L * (value & 0x7fffffff) + 12345L) & 0x7fffffff);
            }
        }

        public static void Shuffle<T>(List<T> list)
        {
            for (int i = list.Count - 1; i > 0; --i)
            {
                int j = Random.Next(i + 1);
                T swap = list[i];
                list[i] = list[j];
                list[j] = swap;
            }
        }
    }
}

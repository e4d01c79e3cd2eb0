/*
 * Gives each thread its own Random, seeded once under a lock from a shared Random, so later Next
 * calls need no locking. Next returns a value from 0 to maxValue minus one.
 */
using System;

namespace MivaVex.SecurityManager.WorkerUtils
{
    public static class RandomThreadSafeGenerator
    {
        private static readonly Random _global = new Random();

        [ThreadStatic]
        private static Random _local;

        public static int Next(int maxValue)
        {
            Random inst = _local;

            if (inst == null)
            {
                int seed;
                lock (_global) seed = _global.Next();
                _local = inst = new Random(seed);
            }

            return inst.Next(maxValue);
        }
    }
}

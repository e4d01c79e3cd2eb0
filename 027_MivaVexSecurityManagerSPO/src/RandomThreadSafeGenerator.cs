/*
 * Gives each thread its own Random, seeded once from a shared Random under a lock. Callers on many
 * threads can then draw integers without sharing unsynchronized state.
 */
using System;
using System.Security.Cryptography;

namespace MivaVex.SecurityManager.SPO
{
    public static class RandomThreadSafeGenerator
    {
        private static readonly Random _global = new Random();
        [ThreadStatic] private static Random _local;

        public static int Next(int maxValue)
        {
            var local = _local;
            if (local == null)
            {
                int seed;
                lock (_global) //; Random is not thread safe which we will use to generate another seed
                {
                    seed = _global.Next();
                }
                _local = local = new Random(seed);
            }

            // Returns a value from 0 to maxValue minus 1.
            return local.Next(maxValue);
        }
    }
}

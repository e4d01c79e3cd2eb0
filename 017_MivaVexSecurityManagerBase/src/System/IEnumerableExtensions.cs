/*
 * Sequence helpers: fixed-size chunking, a bounded-parallel async loop with one context object per
 * worker, a synchronous ForEach, and a minimum that tolerates empty input.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace System
{
    public static class IEnumerableExtensions
    {
        /// <summary>
        /// Five items with batchSize 2 yield [a,b], then [c,d], then the partial [e]; a new list
        /// after each yield leaves earlier batches untouched.
        /// </summary>
        public static IEnumerable<IEnumerable<T>> Batch<T>(this IEnumerable<T> collection, int batchSize)
        {
            List<T> nextbatch = new List<T>(batchSize);
            foreach (T item in collection)
            {
                nextbatch.Add(item);
                if (nextbatch.Count == batchSize)
                {
                    yield return nextbatch;
                    nextbatch = new List<T>(batchSize);
                }
            }
            if (nextbatch.Count > 0)
                yield return nextbatch;
        }

        /// <summary>
        /// Each of the dop partitions pulls items on demand and runs on the thread pool with its
        /// own getContextFunc result, awaiting body one item at a time; a throwing body faults the
        /// returned task.
        /// </summary>
        public static Task ForEachAsync<T, U>(this IEnumerable<T> source, int dop, Func<T, U, Task> body, Func<U> getContextFunc)
        {
            return Task.WhenAll(
                from partition in Partitioner.Create(source).GetPartitions(dop)
                select Task.Run(async delegate
                {
                    U context = getContextFunc.Invoke();

                    using (partition)
                        while (partition.MoveNext())
                        {
                            await body(partition.Current, context);
                        }
                })
            );
        }

        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (T element in source)
                action(element);
        }

        public static T MinOrDefault<T>(this IEnumerable<T> source)
        {
            // Empty input gives default(T), for example 0 for int.
            return source.Any() ? source.Min() : default(T);
        }
    }
}

using System;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Business.Utilities.Extensions
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// The elements with distinct keys, in their order; of elements sharing a key the first
        /// is kept.
        /// </summary>
        public static IEnumerable<TSource> DistinctBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            var seenKeys = new HashSet<TKey>();
            foreach (TSource element in source)
            {
                if (seenKeys.Add(keySelector(element)))
                {
                    yield return element;
                }
            }
        }
    }
}

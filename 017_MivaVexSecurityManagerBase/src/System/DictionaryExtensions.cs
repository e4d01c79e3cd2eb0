using System.Collections.Generic;
using System.Linq;

namespace System
{
    public static class DictionaryExtensions
    {
        /// <summary>
        /// Allows specifying whether duplicate keys in the source shout be allowed.
        /// If yes, it uses the last element on the key.
        /// </summary>
        public static Dictionary<TKey, TElement> ToDictionary<TSource, TKey, TElement>(
            this IEnumerable<TSource> source,
            Func<TSource, TKey> keySelector,
            Func<TSource, TElement> elementSelector,
            IEqualityComparer<TKey> comparer,
            bool allowDuplicateKeysInSource)
        {
            // Without the flag, the LINQ ToDictionary is used, which throws on a duplicate key.
            if (!allowDuplicateKeysInSource)
            {
                return source.ToDictionary(keySelector, elementSelector, comparer);
            }

            Dictionary<TKey, TElement> result = new Dictionary<TKey, TElement>(comparer);

            foreach (TSource element in source)
            {
                // The indexer overwrites, so the last element for a key wins. For example,
                // (a,1),(a,2) gives a→2.
                result[keySelector(element)] = elementSelector(element);
            }

            return result;
        }

        /// <summary>
        /// Allows specifying whether duplicate keys in the source shout be allowed. 
        /// If yes, it uses the last element on the key.
        /// </summary>
        public static Dictionary<TKey, TElement> ToDictionary<TSource, TKey, TElement>(
            this IEnumerable<TSource> source,
            Func<TSource, TKey> keySelector,
            Func<TSource, TElement> elementSelector,
            bool allowDuplicateKeysInSource)
        {
            // A null comparer means the default equality comparer for TKey.
            return source.ToDictionary(keySelector, elementSelector, null, allowDuplicateKeysInSource);
        }
    }
}

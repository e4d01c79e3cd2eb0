using System.Collections.Generic;

namespace MivaVex.Point.Domain.SeedWork
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// Adds every item to the collection, for collections such as HashSet that lack AddRange.
        /// </summary>
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }
    }
}

using System.Collections.Generic;
using System.Linq;

namespace System
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// True for a null sequence or one without elements; strings count as sequences of
        /// characters.
        /// </summary>
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> source)
        {
            return source == null || !source.Any();
        }
    }
}

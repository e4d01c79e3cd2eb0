using System.Collections.Generic;

namespace System
{
    /// <summary>
    /// Adds a range of values to a HashSet.
    /// </summary>
    public static class HashSetExtensions
    {
        // in .NET Framework HashSet does not have this method
        public static void AddRange<T>(this HashSet<T> hashSet, IEnumerable<T> values)
        {
            // A null range is treated as nothing to add; duplicates are dropped by the set itself.
            if (values == null)
            {
                return;
            }
            foreach (T value in values)
            {
                hashSet.Add(value);
            }
        }
    }
}

using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;

namespace MivaVex.Standard.Reflection
{
    /// <summary>
    /// Extention methods for the converting ienumerable list of objects to a dataset.
    /// </summary>
    public static class DataSetLinqOperators
    {
        /// <summary>
        /// Copies to table.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source">The source.</param>
        /// <param name="properties">The properties.</param>
        /// <returns></returns>
        [ExcludeFromCodeCoverage]
        public static DataTable CopyToTable<T>(this IEnumerable<T> source, IEnumerable<string> properties)
        {
            // The property list and two nulls are handed to ObjectShredder.Shred unchanged.
            return new ObjectShredder<T>().Shred(source, null, null, properties);
        }

        /// <summary>
        /// Copies to table.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source">The source.</param>
        /// <returns></returns>
        [ExcludeFromCodeCoverage]
        public static DataTable CopyToTable<T>(this IEnumerable<T> source)
        {
            // Passes a null property list to the overload above.
            return CopyToTable(source, null);
        }
    }
}

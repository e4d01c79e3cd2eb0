using System.Collections.Generic;

namespace MivaVex.SecurityManager.SPO.Graph.GraphLoaders.Utils
{
    public static class ArrayExtensions
    {
        /// <summary>
        /// An array that grows as items are added, starting with the given items.
        /// </summary>
        public class ResizingArray<T> : List<T>
        {
            public ResizingArray(T[] items) : base(items)
            {
            }
        }
    }
}

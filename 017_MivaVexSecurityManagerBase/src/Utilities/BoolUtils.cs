using System.Linq;

namespace MivaVex.SecurityManager.Base.Utilities
{
    public class BoolUtils
    {
        /// <summary>
        /// Nullable bool logic: if any is true, return true.
        /// If none is true and any has a value, return false, otherwise return null
        /// </summary>
        public static bool? AnyOrNull(params bool?[] booleans)
        {
            bool allNull = true;

            foreach (var boolean in booleans)
            {
                if (boolean == true)
                {
                    return true;
                }
                if (boolean != null)
                {
                    allNull = false;
                }
            }
            return allNull ? (bool?)null : false;
        }

        /// <summary>
        /// Nullable bool logic: if any is true, return true, otherwise return false
        /// </summary>
        public static bool Any(params bool?[] booleans)
        {
            return booleans.Any(boolean => boolean == true);
        }
    }
}

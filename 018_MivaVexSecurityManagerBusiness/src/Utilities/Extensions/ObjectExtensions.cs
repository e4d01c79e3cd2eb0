using System;

namespace MivaVex.SecurityManager.Business.Utilities.Extensions
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// Runs the action on the object and returns the same object, so that settings can be
        /// chained.
        /// </summary>
        public static T With<T>(this T obj, Action<T> action)
        {
            action(obj);
            return obj;
        }
    }
}

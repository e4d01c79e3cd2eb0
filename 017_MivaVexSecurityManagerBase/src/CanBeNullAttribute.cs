using System;

namespace MivaVex.SecurityManager.Base
{
    /// <summary>
    /// Has the purpose of suppressing the compiler null reference warning
    /// </summary>
    public class CanBeNullAttribute : Attribute
    {
        /// <summary>
        /// Marker attribute with no behaviour of its own.
        /// </summary>
        public CanBeNullAttribute() { }
    }
}

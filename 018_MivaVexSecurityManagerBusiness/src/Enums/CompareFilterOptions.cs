using System;

namespace MivaVex.SecurityManager.Business.Enums
{
    /// <summary>
    /// Flags enum: the values are powers of two so they can be ORed, e.g. Equal | Missing = 5.
    /// </summary>
    [Flags]
    public enum CompareFilterOptions
    {
        /// <summary>
        /// This one (the one we're selecting against) has the same value as the other one.
        /// </summary>
        Equal = 1,
        /// <summary>
        /// This one (the one we're selecting against) doesn’t have the same value with the other one.
        /// </summary>
        NotEqual = 2,
        /// <summary>
        /// This one, i.e. this row doesn’t contain a value. There's no item here.
        /// </summary>
        Missing = 4
    }
}

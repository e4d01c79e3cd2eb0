/*
 * Four size buckets, each with an inclusive numeric span in a Range attribute: 1 to 2, 3 to 5, 6
 * to 10, and 11 upward.
 */
using System.ComponentModel.DataAnnotations;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Enums
{
    [TypeScript]
    public enum CallSizeEnum
    {
        [Range(1, 2)]
        Small = 0,
        [Range(3, 5)]
        Medium = 1,
        [Range(6, 10)]
        Large = 2,
        [Range(11, int.MaxValue)]
        Largest = 3
    }
}

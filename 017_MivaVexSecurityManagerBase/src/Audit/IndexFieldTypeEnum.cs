/*
 * Field data types for indexing; Numeric is the zero default.
 */
using MivaVex.SecurityManager.Base.Enums;

namespace MivaVex.SecurityManager.Base.Audit
{
    public enum IndexFieldTypeEnum
    {
        Numeric = 0,
        DateTime = 1,
        String = 2
    }
}

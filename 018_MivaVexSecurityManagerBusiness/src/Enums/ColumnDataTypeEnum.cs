/*
 * Column data kinds numbered implicitly 0–4 in declaration order, marked Obsolete without a
 * message.
 */
using System;

namespace MivaVex.SecurityManager.Business.Enums
{
    [Obsolete]
    public enum ColumnDataTypeEnum
    {
        Number,
        String,
        Date,
        Boolean,
        Object,
    }
}

/*
 * Connection options numbered consecutively 0–14, each with a Description label. The type has no
 * Flags attribute and its values are sequential, not powers of two, so members cannot be combined
 * with bitwise OR. For example, 1 | 2 gives 3, which is AnsiWarnings, not ImplicitTransactions
 * together with CursorCloseOnCommit. Holding several options at once therefore needs a collection
 * of members rather than one value.
 */
using System.ComponentModel;

namespace MivaVex.SecurityManager.Business.Enums
{
    public enum DefaultConnectionOptionsEnum
    {
        [Description("Disable default constraint checking")]
        DisableDefaultConstraintChecking = 0,
        [Description("Implicit transactions")]
        ImplicitTransactions = 1,
        [Description("Cursor close on commit")]
        CursorCloseOnCommit = 2,
        [Description("Ansi warnings")]
        AnsiWarnings = 3,
        [Description("Ansi padding")]
        AnsiPadding = 4,
        [Description("Ansi nulls")]
        AnsiNulls = 5,
        [Description("Arithmetic abort")]
        ArithmeticAbort = 6,
        [Description("Arithmetic ignore")]
        ArithmeticIgnore = 7,
        [Description("Quoted identifier")]
        QuotedIdentifier = 8,
        [Description("No count")]
        NoCount = 9,
        [Description("Ansi null default on")]
        AnsiNullDefaultOn = 10,
        [Description("Ansi null default off")]
        AnsiNullDefaultOff = 11,
        [Description("Contact null yields null")]
        ContactNullYieldsNull = 12,
        [Description("Numeric round abort")]
        NumericRoundAbort = 13,
        [Description("Xact abort")]
        XactAbort = 14
    }
}

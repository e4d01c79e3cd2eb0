/*
 * Recurrence choices numbered 1 to 5 in order. The number is a position, not a month count
 * (EverySixMonth is 4), and 0 has no name.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using System.ComponentModel;

namespace MivaVex.SecurityManager.Base.Enums.Tasks.Policies
{
    [TypeScript]
    public enum RecurrenceEnum
    {
        [Description("Every month")]
        EveryMonth = 1,
        [Description("Every 3 month")]
        EveryThreeMonths,
        [Description("Every 4 month")]
        EveryFourMonths,
        [Description("Every 6 month")]
        EverySixMonth,
        [Description("Every year")]
        EveryYear,
    }
}

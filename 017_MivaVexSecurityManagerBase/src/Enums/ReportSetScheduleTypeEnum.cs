namespace MivaVex.SecurityManager.Base.Enums
{
    using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
    using System.ComponentModel;

    /// <summary>
    /// Numbering starts at 2, so a default value of 0 matches no schedule.
    /// </summary>
    [TypeScript]
    public enum ReportSetScheduleTypeEnum
    {
        [Description("Daily")]
        Daily = 2,

        [Description("Weekly")]
        Weekly = 3,

        [Description("Monthly")]
        Monthly = 4,

        // Names other parts use for the members above: each stands for the same value.
        [Description("Weekly")] DayOfWeek = Weekly
    }
}

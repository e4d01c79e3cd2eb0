namespace MivaVex.SecurityManager.Base.Enums
{
    using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
    using System.ComponentModel;

    /// <summary>
    /// Day/Week/Month units start at 0, so a default value means Days.
    /// </summary>
    [TypeScript]
    public enum TimeIntervalEnum
    {
        [Description("Day(s)")]
        Days = 0,

        [Description("Week(s)")]
        Weeks = 1,

        [Description("Month(s)")]
        Months = 2,

        // Names other parts use for the members above: each stands for the same value.
        [Description("Month(s)")] Month = Months
    }
}

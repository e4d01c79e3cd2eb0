namespace MivaVex.Standard.Time.Enums
{
    /// <summary>
    /// Predefined date ranges that DateRange resolves to a start and an end.
    /// </summary>
    public enum DateFilterOptionEnum
    {
        CurrentDay,
        CurrentWeek,
        CurrentMonth,
        CurrentYear,
        PreviousDay,
        PreviousMonth,
        PreviousYear,
        Last24H,
        Last7Days,
        Last30Days
    }
}

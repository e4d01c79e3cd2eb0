namespace MivaVex.Standard.SystemJobs
{
    /// <summary>
    /// The unit of a system job's recurrence. Minutes and Minutely, Hours and Hourly are one value
    /// under two names, so a row written with either is read back as the same schedule.
    /// </summary>
    public enum MaintenancePeriodEnum
    {
        None = 0,
        Second = 1,
        Minutes = 2,
        Minutely = Minutes,
        Hours = 3,
        Hourly = Hours,
        Daily = 4,
        Weekly = 5,
        Monthly = 6
    }
}

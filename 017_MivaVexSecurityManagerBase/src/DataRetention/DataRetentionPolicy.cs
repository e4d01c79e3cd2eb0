/*
 * Retention policy that turns a period count and an interval into a UTC age cutoff and checks that
 * the period is long enough.
 */
using System;

namespace MivaVex.SecurityManager.Base.DataRetention
{
    [TypeScriptGenerationAttribute.TypeScript]
    public class DataRetentionPolicy
    {
        public bool IsActive { get; set; }
        public int PeriodCount { get; set; }
        public Enums.TimeIntervalEnum Interval { get; set; }
        /// <summary>
        /// Subtracts the period from the current UTC time, so 3 Weeks gives now minus 21 days. A
        /// count of zero returns now, and an unlisted interval returns NeverValue.
        /// </summary>
        public DateTime GetDataAgeThreshold()
        {
            var existenceThreshold = DateTime.UtcNow;
            if (PeriodCount == 0)
            {
                return existenceThreshold;
            }

            switch (Interval)
            {
                case Enums.TimeIntervalEnum.Days:
                    return existenceThreshold.AddDays(-1 * PeriodCount);
                case Enums.TimeIntervalEnum.Weeks:
                    return existenceThreshold.AddDays(-7 * PeriodCount);
                case Enums.TimeIntervalEnum.Months:
                    return existenceThreshold.AddMonths(-1 * PeriodCount);
                default:
                    return Utilities.DateTimeUtils.NeverValue;
            }
        }

        /// <summary>
        /// Inactive policies always pass. An active Days policy needs at least 7 days, so 5 Days
        /// fails, while any Weeks or Months count passes.
        /// </summary>
        public virtual bool IsValid()
            => !IsActive || (Interval != Enums.TimeIntervalEnum.Days || PeriodCount >= 7);
    }
}

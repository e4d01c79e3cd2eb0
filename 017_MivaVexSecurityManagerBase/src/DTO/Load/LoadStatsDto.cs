/*
 * Holds a load run's counters and times and derives display values: duration text, formatted start
 * and end, and progress from processed versus total site collections.
 */
using System;

namespace MivaVex.SecurityManager.Base.DTO.Load
{
    public class LoadStatsDto
    {
        public double TotalNumberOfTenants { get; set; }

        public double NumberOfProcessedTenants { get; set; }

        public double TotalNumberOfSiteCollections { get; set; }

        public double NumberOfProcessedSiteCollections { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime? EndTime { get; set; }

        public int NumberOfErrors { get; set; }

        public int NumberOfAccessDenied { get; set; }

        public int? SnapshotType { get; set; }

        public bool IsCanceled { get; set; }

        #region Display

        public string LoadDuration => GetLoadDuration();

        public double PercentageDone => GetProgress();

        public string StartTimeDisplay => StartTime.ToString("g");
        public string EndTimeDisplay => EndTime.HasValue ? EndTime.Value.ToString("g") : null;

        #endregion


        public string GetLoadDuration()
        {
            // An unset EndTime, or one earlier than StartTime, gives a zero span, so the text
            // reads "0min 0s".
            TimeSpan duration = EndTime.HasValue && EndTime.Value >= StartTime ? EndTime.Value - StartTime : default(TimeSpan);

            // The hours part appears only when nonzero: 1h 5min 3s renders as "1h 5min 3s", while
            // 4min 7s renders as "4min 7s".
            string hours = duration.Hours > 0 ? $"{duration.Hours}h " : "";

            return $"{hours}{duration.Minutes}min {duration.Seconds}s";
        }
        public double GetProgress()
        {
            if (TotalNumberOfSiteCollections <= 0)
            {
                return 0;
            }

            // Zero or negative totals return 0 above, which avoids dividing by zero; for example,
            // 50 of 200 gives 0.25 × 95 = 23.75, rounded to 24.
            return Math.Round(NumberOfProcessedSiteCollections / TotalNumberOfSiteCollections * 95, 0, MidpointRounding.AwayFromZero);
        }
    }
}

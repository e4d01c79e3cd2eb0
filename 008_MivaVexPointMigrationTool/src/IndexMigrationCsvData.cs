/*
 * Holds the counters for migrating one index day, plus a stopwatch started at construction, and
 * turns them into one CSV row of strings for MigrationLogger.WriteCsvData. Callers fill in the
 * totals while the stopwatch runs, and GetData reads the duration live.
 */
using System;
using System.Diagnostics;

namespace MivaVex.Point.MigrationTool
{
    class IndexMigrationCsvData
    {
        private readonly Stopwatch _migrationDuration;

        public Guid TenantId { get; set; }

        public DateTime DateStart { get; set; }

        public DateTime IndexDate { get; set; }

        public long TotalLuceneEvents { get; set; }

        public long TotalMigratedEvents { get; set; }

        public long TotalDuplicatesInLuceneIndex { get; set; }

        public long TotalFailedImports { get; set; }

        public long TotalBadRequests { get; set; }

        public double TotalRusUsed { get; set; }

        public double TotalSizeBytes { get; set; }

        public string Error { get; set; }


        public double MigrationExecutionSeconds => _migrationDuration.Elapsed.TotalSeconds;

        public IndexMigrationCsvData(DateTime indexDate)
        {
            DateStart = DateTime.Now;
            IndexDate = indexDate;

            _migrationDuration = new Stopwatch();
            _migrationDuration.Start();
        }

        public string[] GetData()
        {
            // Returns 13 values in the order of MigrationLogger's header row. Rates use the live
            // elapsed seconds: 500 RU over 100 s gives 5 RU/s, and 2,097,152 bytes divided by
            // 1048576 is 2 MB, which over 1800 s (0.5 h) gives 4 MB/h.
            return new[]
            {
                $"{DateStart.ToString(MigrationLogger.DateTimeFormat)}",
                $"{IndexDate.Date.ToShortDateString()}",
                $"{MigrationExecutionSeconds}",
                $"{TotalLuceneEvents}",
                $"{TotalMigratedEvents}",
                $"{TotalDuplicatesInLuceneIndex}",
                $"{TotalFailedImports}",
                $"{TotalBadRequests}",
                $"{TotalRusUsed}",
                $"{Math.Round(TotalRusUsed / MigrationExecutionSeconds, 2)}",
                $"{Math.Round(TotalSizeBytes / 1048576, 4)}",
                $"{Math.Round(TotalSizeBytes / 1048576 / (MigrationExecutionSeconds / 3600), 4)}",
                $"{Error}"
            };
        }
    }
}

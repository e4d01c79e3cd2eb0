/*
 * Holds the migration settings read from JSON and works out the date window to migrate.
 * GetMigrationDates takes the start from MigrateFromDate or today in UTC. When MigrateUntilDate is
 * missing, it takes the end from the earliest dated folder of the audit index, and falls back to
 * 1000 days ago.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace MivaVex.Point.MigrationTool
{

    public class ConfigDTO
    {
        public Guid TenantGuid { get; set; }      
        public string Endpoint { get; set; }
        public string DatabaseId { get; set; } = "PointAudit";
        public string Key { get; set; }
        public DateTime? MigrateFromDate { get; set; }
        public DateTime? MigrateUntilDate { get; set; }
        public string AuditIndexLocation { get; set; }
        public int? AuditRetentionInDays { get; set; }
        public int Throughput { get; set; } = 10000;
        public int MaxRetriesOnHardFailure { get; set; } = 5;

        private List<DateTime> _specificDatesToMigrate;
        /// <summary>
        /// The setter drops the time of day and sorts the dates newest first, so assigning day 1 at
        /// 10:00 and day 5 gives [day 5, day 1]. Duplicates stay, and null stays null.
        /// </summary>
        public List<DateTime> SpecificDatesToMigrate
        {
            get
            {
                return _specificDatesToMigrate;
            }
            set
            {
                _specificDatesToMigrate = value;
                _specificDatesToMigrate = _specificDatesToMigrate?.Select(x => x.Date).OrderByDescending(x => x).ToList();
            }
        }

        /// <summary>
        /// With the defaults, the first value is the newer bound and the second the older one, for
        /// example today and the earliest index folder.
        /// </summary>
        public (DateTime fromDate, DateTime toDate) GetMigrationDates()
        {
            DateTime fromDate = MigrateFromDate?.Date ?? DateTime.UtcNow.Date;

            if (MigrateUntilDate is null)
            {
                var lastDateInAuditFirstFolder = getTimeFromAuditIndexFolder();
                return (fromDate: fromDate, toDate: lastDateInAuditFirstFolder?.Date ?? DateTime.UtcNow.AddDays(-1000).Date);
            }
            else
            {
                return (fromDate: fromDate, toDate: MigrateUntilDate.Value.Date);
            }
        }

        /// <summary>
        /// Skips folders ending in _X, sorts the rest by path ascending and takes the first, which
        /// for yyyy-MM-dd names is the earliest day. No folders, a name that does not parse, or any
        /// exception such as a missing path all yield null.
        /// </summary>
        private DateTime? getTimeFromAuditIndexFolder()
        {
            try
            {
                var auditPath = AuditIndexLocation;

                var lastDirectoryName = Directory.GetDirectories(auditPath).Where(x => !x.EndsWith("_X")).OrderBy(x => x).FirstOrDefault();

                if (lastDirectoryName is null)
                    return null;

                var lastDirectoryDateWithoutFolderName = Path.GetFileName(lastDirectoryName);

                DateTime result;

                if (DateTime.TryParseExact(lastDirectoryDateWithoutFolderName, "yyyy-MM-dd", null, System.Globalization.DateTimeStyles.AssumeUniversal | System.Globalization.DateTimeStyles.AdjustToUniversal, out result))
                    return result;
                else
                    return null;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Problem while reading date from audit log index. Default will be used. Error: " + ex.Message);
                return null;
            }
        }
    }
}

/*
 * Checks that an IndexMigrationCsvData row for one day has 13 columns, with the set counts in
 * order, sizes converted and the error text last.
 */
using System;
using System.Linq;
using MivaVex.Point.MigrationTool;
using Xunit;

namespace Security.Tests.MigrationTool
{
    /// <summary>
    /// One CSV row of a migrated index day: its columns in the order of the header the migration
    /// logger writes.
    /// </summary>
    public class IndexMigrationCsvDataTests
    {
        [Fact]
        public void GetData_GivesTheDaysCountsAndRatesInTheHeadersOrder()
        {
            var csvData = new IndexMigrationCsvData(new DateTime(2024, 3, 5, 17, 30, 0))
            {
                TotalLuceneEvents = 12,
                TotalMigratedEvents = 9,
                TotalDuplicatesInLuceneIndex = 2,
                TotalFailedImports = 1,
                TotalRusUsed = 81.5,
                TotalSizeBytes = 3 * 1048576,
                Error = "Request rate is large",
            };

            var row = csvData.GetData();

            Assert.Equal(13, row.Length);
            // Column 0 is the full start timestamp. Column 1 is only its date, in the current
            // culture's short format.
            Assert.Equal(csvData.DateStart.ToString("yyyy-MM-dd HH:mm:ss"), row[0]);
            Assert.Equal(new DateTime(2024, 3, 5).ToShortDateString(), row[1]);
            // Columns 3 to 8 in order. The 81.5 is compared in whatever form the current culture's
            // ToString gives it.
            Assert.Equal(new[] { "12", "9", "2", "1", "0", 81.5.ToString() }, row.Skip(3).Take(6));
            // Columns 9 and 11 are only checked to exceed the RU and size totals, not pinned to a
            // value.
            Assert.True(double.Parse(row[9]) > 81.5);
            // 3 * 1048576 bytes shows as "3", so column 10 is the size in whole mebibytes.
            Assert.Equal("3", row[10]);
            Assert.True(double.Parse(row[11]) > 3);
            Assert.Equal("Request rate is large", row[12]);
        }
    }
}

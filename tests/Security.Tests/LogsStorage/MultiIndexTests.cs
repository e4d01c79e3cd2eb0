/*
 * Reuses the AuditIndex fixture to check the writer's stats over every day written: five entries
 * across 5 and 6 March, with the earliest at 10:00 on 5 March.
 */
using System;
using Xunit;

namespace Security.Tests.LogsStorage
{
    public class MultiIndexTests : IClassFixture<LuceneSearcherTests.AuditIndex>
    {
        private readonly LuceneSearcherTests.AuditIndex _index;

        public MultiIndexTests(LuceneSearcherTests.AuditIndex index)
        {
            _index = index;
        }

        [Fact]
        public void GetIndexStats_counts_the_entries_of_all_days_and_finds_the_earliest()
        {
            // The count of 5 includes dave's 6 March entry, so the stats span more than one day.
            var stats = _index.Manager.GetIndexWriterInstance().GetIndexStats();

            Assert.Equal(5, stats.EventsNumber);
            Assert.Equal(new DateTime(2024, 3, 5, 10, 0, 0, DateTimeKind.Utc), stats.MinEntryDateTime);
        }
    }
}

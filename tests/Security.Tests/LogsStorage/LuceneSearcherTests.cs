/*
 * Writes one shared audit index through IClassFixture, with four entries on 5 March and one on 6
 * March, and checks the searcher's query syntax against it: field terms, negation, bare words on
 * the analysed ObjectId field, and date ranges. Results come back newest first. A page size caps
 * the returned entries but not the hit count, and the date range passed to Search decides which
 * days are read. Because the fixture is shared, no test writes to the index; each only searches
 * it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using MivaVex.SecurityManager.Base.Audit;
using MivaVex.SecurityManager.Base.DataRetention;
using MivaVex.SecurityManager.LogsStorage;
using MivaVex.SecurityManager.LogsStorage.Fields;
using MivaVex.SecurityManager.LogsStorage.Lucene303Impl;
using MivaVex.SecurityManager.LogsStorage.Lucene303Impl.Fields;
using Xunit;

namespace Security.Tests.LogsStorage
{
    /// <summary>
    /// Writes audit entries through the logs storage manager into a day-partitioned index in a
    /// temporary folder, and reads them back through the searcher's queries.
    /// </summary>
    public class LuceneSearcherTests : IClassFixture<LuceneSearcherTests.AuditIndex>
    {
        /// <summary>
        /// UTC midnight of 5 March. The default window runs to 23:00 that day, so the 6 March entry
        /// is outside it.
        /// </summary>
        private static readonly DateTime Day = new DateTime(2024, 3, 5, 0, 0, 0, DateTimeKind.Utc);
        private readonly IIndexSearcher _searcher;

        public LuceneSearcherTests(AuditIndex index)
        {
            // The identity mapper leaves field values as stored.
            _searcher = index.Manager.GetIndexSearcherInstance((name, value) => value);
        }

        /// <summary>
        /// Defaults to up to 100 results over the 5 March window.
        /// </summary>
        private IIndexSearchResult search(string query, int max = 100) =>
            _searcher.Search(query, max, Day, Day.AddHours(23), CancellationToken.None);

        /// <summary>
        /// Joins UserId values in result order, so the expected string pins down ordering as well
        /// as membership, for example "carol,bob,alice".
        /// </summary>
        private static string users(IIndexSearchResult result) =>
            string.Join(",", result.Results.Select(r => r.Fields["UserId"].Value));

        /// <summary>
        /// Traced over the 5 March entries: the mixed-case Operation term still matches all three
        /// FileAccessed entries, and excluding bob or alice drops their rows. "budget" hits only
        /// the two Budget spreadsheets. The range from 10:59:59 to 12:00:00, in yyyyMMddHHmmss
        /// form, catches bob at 11:00 and alice's delete at 12:00, listed alice first because it is
        /// newer.
        /// </summary>
        [Theory]
        [InlineData("Operation:fileACCESSED", "carol,bob,alice")]
        [InlineData("Operation:FileAccessed -UserId:bob", "carol,alice")]
        [InlineData("-UserId:alice", "carol,bob")]
        [InlineData("budget", "bob,alice")]
        [InlineData("CreationTime:[20240305105959 TO 20240305120000]", "alice,bob")]
        public void Search_finds_the_matching_entries_newest_first(string query, string expectedUsers)
        {
            Assert.Equal(expectedUsers, users(search(query)));
        }

        [Fact]
        public void Search_returns_the_newest_page_and_counts_every_hit()
        {
            // Three entries match, but a max of 2 returns only the two newest.
            var result = search("Operation:FileAccessed", 2);

            Assert.Equal("carol,bob", users(result));
            // TotalHits still reports all three matches, not the page size.
            Assert.Equal(3, result.TotalHits);
            // CreationTime is read back as a UTC DateTime, not as the string it was written from.
            Assert.Equal(new DateTime(2024, 3, 5, 13, 0, 0, DateTimeKind.Utc), result.Results[0].Fields["CreationTime"].Value);
        }

        [Fact]
        public void Search_reads_only_the_days_of_its_date_range()
        {
            // Start and end are both on 6 March, so only that day's entries are searched.
            var nextDay = _searcher.Search("UserId:dave", 100, Day.AddDays(1), Day.AddDays(1), CancellationToken.None);

            // dave's only entry is on 6 March, outside the default window.
            Assert.Empty(search("UserId:dave").Results);
            Assert.Equal("dave", users(nextDay));
        }

        /// <summary>
        /// xUnit builds one instance for each test class that uses it and disposes it after that
        /// class's last test.
        /// </summary>
        public class AuditIndex : IDisposable
        {
            private readonly string _location = Path.Combine(Path.GetTempPath(), "logs-" + Guid.NewGuid().ToString("N"));

            public AuditIndex()
            {
                var descriptors = new HashSet<IIndexFieldDescriptor>
                {
                    new LuceneIndexFieldDescriptor("CreationTime", IndexFieldTypeEnum.DateTime, true, IndexFieldBehaviourEnum.Index),
                    new LuceneIndexFieldDescriptor("Operation", IndexFieldTypeEnum.String, true, IndexFieldBehaviourEnum.Index),
                    new LuceneIndexFieldDescriptor("UserId", IndexFieldTypeEnum.String, true, IndexFieldBehaviourEnum.Index),
                    new LuceneIndexFieldDescriptor("ObjectId", IndexFieldTypeEnum.String, true, IndexFieldBehaviourEnum.IndexAndAnalyze),
                };
                // Same constructor arguments as the parser tests, except that the settings come
                // from NoRetention rather than a mock.
                Manager = new LuceneLogsStorageManager(_location, descriptors, new HashSet<string>(), null, new NoRetention());
                var writer = Manager.GetIndexWriterInstance();
                // ObjectId is the only IndexAndAnalyze field, and only these two values contain
                // the word Budget.
                write(writer, "2024-03-05T10:00:00Z", "FileAccessed", "alice", "Budget 2024.xlsx");
                write(writer, "2024-03-05T11:00:00Z", "FileAccessed", "bob", "Budget 2025.xlsx");
                write(writer, "2024-03-05T12:00:00Z", "FileDeleted", "alice", "Notes.docx");
                // carol's 13:00 entry is the newest of 5 March, so it heads every result it
                // appears in.
                write(writer, "2024-03-05T13:00:00Z", "FileAccessed", "carol", "Plan.docx");
                // The only entry on 6 March, written to exercise the per-day date range.
                write(writer, "2024-03-06T09:00:00Z", "FileAccessed", "dave", "Plan.docx");
                writer.Commit();
            }

            public LuceneLogsStorageManager Manager { get; }

            private static void write(IIndexWriter writer, string time, string operation, string user, string objectId)
            {
                writer.AddLogEntry(new IIndexField[]
                {
                    new LuceneIndexField("CreationTime", time, IndexFieldTypeEnum.DateTime, true, IndexFieldBehaviourEnum.Index),
                    new LuceneIndexField("Operation", operation, IndexFieldTypeEnum.String, true, IndexFieldBehaviourEnum.Index),
                    new LuceneIndexField("UserId", user, IndexFieldTypeEnum.String, true, IndexFieldBehaviourEnum.Index),
                    new LuceneIndexField("ObjectId", objectId, IndexFieldTypeEnum.String, true, IndexFieldBehaviourEnum.IndexAndAnalyze),
                });
            }

            /// <summary>
            /// Releases the manager before deleting its folder.
            /// </summary>
            public void Dispose()
            {
                Manager.ReleaseResources();
                Directory.Delete(_location, true);
            }
        }

        /// <summary>
        /// Every overload reports retention off with 365 days.
        /// </summary>
        private class NoRetention : ILuceneLogsStorageSettingsProvider
        {
            public int GetDaysToKeepInIndex() => 365;
            public int GetDaysToKeepInIndex(AlertableDataRetentionPolicy configuration) => 365;
            public bool IsDataRetentionEnabled() => false;
            public bool IsDataRetentionEnabled(AlertableDataRetentionPolicy configuration) => false;
            public (bool IsDataRetentionEnabled, int DaysToKeepInIndex) GetSettings() => (false, 365);
            public (bool IsDataRetentionEnabled, int DaysToKeepInIndex) GetSettings(AlertableDataRetentionPolicy configuration) => (false, 365);
        }
    }
}

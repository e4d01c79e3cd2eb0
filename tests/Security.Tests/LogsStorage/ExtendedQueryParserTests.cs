/*
 * Builds a small audit index with two entries on the same day that differ in their numeric
 * ItemSize, then checks that a bare field:value query on that numeric field returns only the
 * matching entry. xUnit creates a fresh class instance for each test, so the constructor writes
 * and commits a new index in its own folder every time. Dispose releases the manager before
 * removing that folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using MivaVex.SecurityManager.Base.Audit;
using MivaVex.SecurityManager.LogsStorage;
using MivaVex.SecurityManager.LogsStorage.Fields;
using MivaVex.SecurityManager.LogsStorage.Lucene303Impl;
using MivaVex.SecurityManager.LogsStorage.Lucene303Impl.Fields;
using Moq;
using Xunit;

namespace Security.Tests.LogsStorage
{
    /// <summary>
    /// Numeric fields are indexed as longs, and the parser's queries on them run through a
    /// searcher over a day-partitioned index in a temporary folder.
    /// </summary>
    public class ExtendedQueryParserTests : IDisposable
    {
        /// <summary>
        /// UTC midnight of the day both entries are written on. Searches run from here to 23:00,
        /// which covers the 10:00 and 11:00 entries.
        /// </summary>
        private static readonly DateTime Day = new DateTime(2024, 3, 5, 0, 0, 0, DateTimeKind.Utc);
        /// <summary>
        /// A new GUID per instance keeps each test's index folder apart from any other run.
        /// </summary>
        private readonly string _location = Path.Combine(Path.GetTempPath(), "logs-" + Guid.NewGuid().ToString("N"));
        private readonly LuceneLogsStorageManager _manager;

        public ExtendedQueryParserTests()
        {
            var descriptors = new HashSet<IIndexFieldDescriptor>
            {
                new LuceneIndexFieldDescriptor("CreationTime", IndexFieldTypeEnum.DateTime, true, IndexFieldBehaviourEnum.Index),
                new LuceneIndexFieldDescriptor("UserId", IndexFieldTypeEnum.String, true, IndexFieldBehaviourEnum.Index),
                new LuceneIndexFieldDescriptor("ItemSize", IndexFieldTypeEnum.Numeric, true, IndexFieldBehaviourEnum.Index),
            };
            // A Moq mock with default behaviour answers every settings call with the type's
            // default value, such as false or 0.
            _manager = new LuceneLogsStorageManager(_location, descriptors, new HashSet<string>(), null, new Mock<ILuceneLogsStorageSettingsProvider>().Object);
            var writer = _manager.GetIndexWriterInstance();
            write(writer, "2024-03-05T10:00:00Z", "alice", "2048");
            write(writer, "2024-03-05T11:00:00Z", "bob", "512");
            // The entries are committed before any search runs against them.
            writer.Commit();
        }

        private static void write(IIndexWriter writer, string time, string user, string size)
        {
            writer.AddLogEntry(new IIndexField[]
            {
                new LuceneIndexField("CreationTime", time, IndexFieldTypeEnum.DateTime, true, IndexFieldBehaviourEnum.Index),
                new LuceneIndexField("UserId", user, IndexFieldTypeEnum.String, true, IndexFieldBehaviourEnum.Index),
                new LuceneIndexField("ItemSize", size, IndexFieldTypeEnum.Numeric, true, IndexFieldBehaviourEnum.Index),
            });
        }

        [Fact]
        public void A_plain_term_on_a_numeric_field_finds_the_entries_with_that_value()
        {
            // The value mapper hands each field value back unchanged.
            var result = _manager.GetIndexSearcherInstance((name, value) => value)
                .Search("ItemSize:2048", 100, Day, Day.AddHours(23), CancellationToken.None);

            // 2048 is alice's size only, so bob's entry with 512 must not appear.
            Assert.Equal(new object[] { "alice" }, result.Results.Select(r => r.Fields["UserId"].Value));
        }

        /// <summary>
        /// The manager releases its resources before the folder under it is deleted recursively.
        /// </summary>
        public void Dispose()
        {
            _manager.ReleaseResources();
            Directory.Delete(_location, true);
        }
    }
}

/*
 * Writes four entries through the static LogsStorageManager into a temporary folder, then asks
 * LuceneReader for Tenant's 5 March and expects only the two entries from that tenant and day,
 * newest first. The four entries are: two for Tenant on 5 March, one for Tenant on 6 March, and
 * one for another tenant on 5 March. The constructor first hands ManagementConfigurationCache a
 * Unity container holding a GlobalOptionsService, then initialises the storage manager at the
 * folder. Because the manager is static, Dispose releases it before deleting the folder.
 */
using System;
using System.IO;
using System.Linq;
using MivaVex.Point.MigrationTool;
using MivaVex.SecurityManager.Base.Audit;
using MivaVex.SecurityManager.Business.Audit;
using MivaVex.SecurityManager.Business.LogsStorage;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.Services.Implementations;
using MivaVex.SecurityManager.LogsStorage;
using MivaVex.SecurityManager.LogsStorage.Fields;
using MivaVex.SecurityManager.LogsStorage.Lucene303Impl.Fields;
using Unity;
using Xunit;

namespace Security.Tests.MigrationTool
{
    /// <summary>
    /// The migration reads one tenant's day from the Lucene audit index that the logs storage
    /// manager opens at the configured location, as the tool's migration does.
    /// </summary>
    public class LuceneReaderTests : IDisposable
    {
        /// <summary>
        /// Static, so every instance in the run writes and reads under the same tenant id.
        /// </summary>
        private static readonly Guid Tenant = Guid.NewGuid();
        private readonly string _location = Path.Combine(Path.GetTempPath(), "audit-" + Guid.NewGuid().ToString("N"));

        public LuceneReaderTests()
        {
            var container = new UnityContainer();
            // Registered before InitStorageManager runs, so the cache already has its container
            // when storage starts.
            container.RegisterInstance<IGlobalOptionsService>(new GlobalOptionsService(null, null));
            ManagementConfigurationCache.RegisterUnityContainer(container);

            LogsStorageManager.InitStorageManager(_location);
            var writer = LogsStorageManager.GetIndexWriterInstance();
            write(writer, Tenant, "2024-03-05T10:00:00Z", "FileAccessed", "alice");
            // 23:30 is still 5 March, inside the day's range, and is the newest matching entry.
            write(writer, Tenant, "2024-03-05T23:30:00Z", "FileDeleted", "bob");
            // Same tenant, next day, so outside the range.
            write(writer, Tenant, "2024-03-06T09:00:00Z", "FileAccessed", "carol");
            // A fresh tenant id on the right day, so only the tenant filter excludes it.
            write(writer, Guid.NewGuid(), "2024-03-05T11:00:00Z", "FileAccessed", "dave");
            writer.Commit();
        }

        private static void write(IIndexWriter writer, Guid tenant, string time, string operation, string user)
        {
            writer.AddLogEntry(new IIndexField[]
            {
                new LuceneIndexField("Id", Guid.NewGuid().ToString(), IndexFieldTypeEnum.String, true, IndexFieldBehaviourEnum.Index),
                new LuceneIndexField("OrganizationId", tenant.ToString(), IndexFieldTypeEnum.String, true, IndexFieldBehaviourEnum.Index),
                new LuceneIndexField("CreationTime", time, IndexFieldTypeEnum.DateTime, true, IndexFieldBehaviourEnum.Index),
                new LuceneIndexField("Operation", operation, IndexFieldTypeEnum.String, true, IndexFieldBehaviourEnum.Index),
                new LuceneIndexField("UserId", user, IndexFieldTypeEnum.String, true, IndexFieldBehaviourEnum.Index),
            });
        }

        public void Dispose()
        {
            LogsStorageManager.ReleaseResources();
            Directory.Delete(_location, true);
        }

        [Fact]
        public void GetRawLuceneAuditData_ReadsTheTenantsEntriesOfTheDay()
        {
            var reader = new LuceneReader(new AuditService(null, null, null));

            var day = new DateTime(2024, 3, 5, 0, 0, 0, DateTimeKind.Utc);
            // Midnight to the next midnight covers all of 5 March.
            var result = reader.GetRawLuceneAuditData(Tenant, day, day.AddDays(1));

            Assert.Equal(2, result.TotalHits);
            // bob at 23:30 comes before alice at 10:00, newest first.
            Assert.Equal(new[] { "bob", "alice" }, result.Results.Select(r => (string)r.Fields["UserId"].Value));
            Assert.Equal(new DateTime(2024, 3, 5, 23, 30, 0, DateTimeKind.Utc), result.Results[0].Fields["CreationTime"].Value);
        }
    }
}

/*
 * Keeps track of content URIs in the Contents table. A URI is recorded once it is collected,
 * handed out while it is still usable, marked as processed and later purged. Reads, updates and
 * deletes each open their own short-lived SSMEntities context. Bulk inserts skip Entity Framework
 * and go through Dapper and a stored procedure.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using MivaVex.SecurityManager.DataLayer;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.Standard.Reflection;
using System.Data;
using MivaVex.Standard.Core.Extensions;

namespace MivaVex.SecurityManager.Business.Data
{
    public class ContentUriRepository
    {
        /// <summary>
        /// Finds the stored row by Id and copies over only ErrorCode and IsProcessed. It stamps
        /// DateProcessed itself, so any DateProcessed on the argument is ignored. An unknown Id
        /// returns silently and writes nothing.
        /// </summary>
        public static void SetContentUriProcessedState(Content contentUri)
        {
            using (var context = new SSMEntities())
            {
                var matchedContentUri = context.Contents.FirstOrDefault(x => x.Id.Equals(contentUri.Id));

                if (matchedContentUri == null)
                {
                    return;
                }

                matchedContentUri.ErrorCode = contentUri.ErrorCode;
                matchedContentUri.IsProcessed = contentUri.IsProcessed;
                // The time is UTC, the same clock the queries below use.
                matchedContentUri.DateProcessed = DateTime.UtcNow;
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Returns unprocessed, unexpired rows of one type for one tenant that were created within
        /// the last six days. For example, when called at noon on the 10th, only rows created after
        /// noon on the 4th qualify.
        /// </summary>
        public static List<Content> GetUnprocessedContentUris(string auditType, int tenantId)
        {
            using (var context = new SSMEntities())
            {
                var currentDate = DateTime.UtcNow;
                var maxDateCreated = DateTime.UtcNow.AddDays(-6); // Content URIs are valid over a week. 6 days to stay on the safe side

                // Both cut-off times are captured before the query runs, so every row is tested
                // against the same instant.
                return context.Contents.Where(x => !x.IsProcessed && x.Type.Equals(auditType) && x.ExpirationDate > currentDate && x.DateCreated > maxDateCreated && x.TentantId == tenantId).ToList();
            }
        }

        /// <summary>
        /// Returns the row with the latest EndTime for the type and tenant, or null when there is
        /// none. A row counts here whether or not it has been processed.
        /// </summary>
        public static Content GetLastContentUri(string auditType, int tenantId)
        {
            using (var context = new SSMEntities())
            {
                return context.Contents.Where(x => x.Type.Equals(auditType) && x.TentantId == tenantId).OrderByDescending(c => c.EndTime).FirstOrDefault();
            }
        }

        /// <summary>
        /// Purges expired rows across all tenants and types. The rows are loaded into memory first
        /// because RemoveRange needs tracked entities, and one SaveChanges then deletes them all.
        /// </summary>
        public static void DeleteExpiredRecords()
        {
            var currentTime = DateTime.UtcNow;

            using (var context = new SSMEntities())
            {
                var recordsToDelete = context.Contents.Where(x => currentTime > x.ExpirationDate).ToList();

                context.Contents.RemoveRange(recordsToDelete);
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Sends the URIs to the [Audit].[InsertCollectedUris] stored procedure. The lambda
        /// receives the open connection and one batch at a time. CopyToTable turns each batch into
        /// a table built from the twelve listed fields, and that table is passed as a single
        /// table-valued parameter, so there is one call per batch rather than one per row.
        /// </summary>
        public static async Task SaveCollectedUris(List<Content> contentUris)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                await SqlUtilities.BatchInsert(connection, contentUris,
                    async (c, batch) => await c.ExecuteAsync("[Audit].[InsertCollectedUris]",
                new WrappedParameters<SqlMapper.ICustomQueryParameter>(batch.CopyToTable(new[] { "Id", "Uri", "Type", "DateCreated", "ExpirationDate", "IsProcessed", "DateCollected", "DateProcessed", "StartTime", "EndTime", "ErrorCode", "TentantId" }).AsTableValuedParameter()), commandType: CommandType.StoredProcedure));
            }
        }
    }
}

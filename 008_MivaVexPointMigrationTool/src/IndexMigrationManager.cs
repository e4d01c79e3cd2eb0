/*
 * Copies one day of a tenant's audit events from the Lucene index into Cosmos DB and reports
 * counters for it. MigrateSingleDay reads the day's hits through LuceneReader and turns each batch
 * into a JSON stream with LuceneResultToJsonMapper. It parses that stream into entries with
 * CosmosAuditBlobHandler and sends them through the injected IMigrationCosmosClient. Counters, a
 * few failed documents and an exception sample are gathered into a SingleDayMigrationResult, and
 * errors are caught and recorded rather than thrown.
 */
using Microsoft.Azure.CosmosDB.BulkExecutor.BulkImport;
using Newtonsoft.Json;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit.Cosmos;
using MivaVex.SecurityManager.Business.Audit;
using MivaVex.SecurityManager.Business.Audit.Model;
using MivaVex.SecurityManager.LogsStorage;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace MivaVex.Point.MigrationTool
{
    class IndexMigrationManager : IIndexMigrationManager
    {

        private readonly IMigrationCosmosClient _migrationCosmosClient;

        internal IndexMigrationManager(IMigrationCosmosClient migrationCosmosClient)
        {
            _migrationCosmosClient = migrationCosmosClient;
        }

        /// <summary>
        /// Caps the failed documents kept per day across all batches, not per batch.
        /// </summary>
        const int MaxFailedDocSamplesPerDay = 5;

        public async Task<SingleDayMigrationResult> MigrateSingleDay(Guid tenantGuid, DateTime dayToMigrate, LuceneReader luceneSearcher)
        {
            // The window runs from midnight of the given day to midnight of the next, so any time
            // of day passed in selects the whole day.
            DateTime fromDate = dayToMigrate.Date;
            DateTime to = fromDate.AddDays(1);
            IndexMigrationCsvData csvData = new IndexMigrationCsvData(fromDate);

            var luceneData = luceneSearcher.GetRawLuceneAuditData(tenantGuid, fromDate, to);

            // An empty day returns early with only the date set, and no Cosmos call is made.
            if (luceneData.TotalHits == 0)
            {
                Console.WriteLine($"No data for {fromDate.ToShortDateString()} ({csvData.MigrationExecutionSeconds}s)");

                return new SingleDayMigrationResult(csvData);
            }

            csvData.TotalLuceneEvents = luceneData.TotalHits;

            CosmosAuditBlobHandler cosmosBlobHandler = new CosmosAuditBlobHandler(Guid.NewGuid(), false); // We need to use CosmosAuditBlobHandler, because lucene index is bad input and can contain duplicates, and bad input is handled in blob handler. 

            var blobResult = new AuditBlobEventResult();

            string lastFailedException = "";

            List<string> failedDocumentsSample = new List<string>();

            Exception failedDocumentsExceptionSample = null;

            try
            {
                // Rows go through in batches of 100000, so each JSON stream in memory holds one
                // batch rather than the whole day.
                foreach (var batch in luceneData.Results.Batch(100000))
                {
                    using (var memoryStream = new LuceneResultToJsonMapper().MapIndexResultToJson(batch))
                    {
                        using (StreamReader textReader = new StreamReader(stream: memoryStream))
                        using (var jsonReader = new JsonTextReader(textReader))
                        {
                            var entries = cosmosBlobHandler
                                .GetEntriesFromReader(jsonReader, blobResult)
                                .Where(x => !x.IsEntryIgnoredByPoint);

                            // Could have used iterators and assign BulkImportResponse.BadInputDocuments in seperate event, but pulling data out of lucene is fast anyways
                            BulkImportResponse response = await _migrationCosmosClient.AddEntries(entries);

                            csvData.TotalMigratedEvents += response.NumberOfDocumentsImported;
                            csvData.TotalFailedImports += response.FailedImports.Count;
                            csvData.TotalBadRequests += response.BadInputDocuments.Count; // Actually it should be 0, as it's handled by the blob handler earlier - This is just logging
                            csvData.TotalRusUsed += response.TotalRequestUnitsConsumed;
                            csvData.TotalSizeBytes += memoryStream.Length;

                            // Both the exception sample and its message are overwritten on each
                            // batch, so they describe the most recent batch.
                            failedDocumentsExceptionSample = response.FailedImports?.FirstOrDefault()?.BulkImportFailureException;

                            lastFailedException = failedDocumentsExceptionSample?.Message;

                            // Samples are topped up until five are held. With 3 kept and a batch
                            // of 10 failures, Take gets 2.
                            if (failedDocumentsSample.Count < MaxFailedDocSamplesPerDay && csvData.TotalFailedImports > 0)
                            {
                                var failedDocuments = response.FailedImports.SelectMany(x => x.DocumentsFailedToImport).Take(MaxFailedDocSamplesPerDay - failedDocumentsSample.Count).Cast<string>();

                                failedDocumentsSample.AddRange(failedDocuments);
                            }
                        }
                    }
                }

                if (csvData.TotalFailedImports > 0)
                {
                    csvData.Error = lastFailedException;
                    Console.WriteLine($"Finished migration of {fromDate.ToShortDateString()} ({csvData.MigrationExecutionSeconds}s) with failed imports");
                }
                else
                {
                    Console.WriteLine($"Finished migration of {fromDate.ToShortDateString()} ({csvData.MigrationExecutionSeconds}s)");
                }

            }
            catch (Exception e)
            {
                // Any failure, whether from mapping, parsing or importing, ends the day's loop.
                // The counters keep what earlier batches added, and the message goes to Error.
                Console.WriteLine("Finished migration of " + fromDate.ToShortDateString() + " with error: " + e.Message);
                csvData.Error = e.Message;
            }
            finally
            {
                // Runs on success and failure alike, so the duplicate count gathered by the blob
                // handler is recorded either way.
                csvData.TotalDuplicatesInLuceneIndex = cosmosBlobHandler.TotalDuplicates;
            }

            return new SingleDayMigrationResult(csvData, failedDocumentsSample, failedDocumentsExceptionSample);
        }
    }
}

// Stand-in for Microsoft.Azure.CosmosDB.BulkExecutor (the Cosmos DB bulk executor library), which no
// registry here serves. The README names it. It hands each document on to the served DocumentDB
// client (Microsoft.Azure.DocumentDB.Core), one request a document, waits out throttled requests
// itself, and counts what was imported, what the server refused as bad input and what failed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Azure.CosmosDB.BulkExecutor.BulkImport;
using Microsoft.Azure.Documents;
using Microsoft.Azure.Documents.Client;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Microsoft.Azure.CosmosDB.BulkExecutor
{
    public class BulkExecutor : IBulkExecutor
    {
        private const int TooManyRequests = 429;

        private readonly DocumentClient _client;
        private DocumentCollection _collection;

        public BulkExecutor(DocumentClient documentClient, DocumentCollection documentCollection)
        {
            _client = documentClient;
            _collection = documentCollection;
        }

        public async Task InitializeAsync()
        {
            if (_collection == null)
            {
                throw new InvalidOperationException("The bulk executor needs an existing document collection.");
            }

            _collection = (await _client.ReadDocumentCollectionAsync(_collection.SelfLink)).Resource;
        }

        /// <summary>
        /// maxConcurrencyPerPartitionKeyRange and maxInMemorySortingBatchSize are ignored in this
        /// stub. The bulk executor library uses them to bound the parallel writes per partition key
        /// range and how many documents it pulls in for sorting in memory before importing.
        /// </summary>
        public async Task<BulkImportResponse> BulkImportAsync(
            IEnumerable<object> documents,
            bool enableUpsert = false,
            bool disableAutomaticIdGeneration = true,
            int? maxConcurrencyPerPartitionKeyRange = null,
            int? maxInMemorySortingBatchSize = null,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            if (_collection == null)
            {
                throw new InvalidOperationException("InitializeAsync must be called before BulkImportAsync.");
            }

            var response = new BulkImportResponse();
            var failures = new Dictionary<string, BulkImportFailure>();
            var partitionKeyPath = _collection.PartitionKey?.Paths.FirstOrDefault();

            foreach (var document in documents)
            {
                cancellationToken.ThrowIfCancellationRequested();

                var json = document as string ?? JsonConvert.SerializeObject(document);
                JObject body;
                try
                {
                    body = JObject.Parse(json);
                }
                catch (JsonReaderException)
                {
                    response.BadInputDocuments.Add(document);
                    continue;
                }

                if (disableAutomaticIdGeneration && string.IsNullOrEmpty((string)body["id"]))
                {
                    response.BadInputDocuments.Add(document);
                    continue;
                }

                var options = new RequestOptions();
                if (partitionKeyPath != null)
                {
                    var keyToken = body.SelectToken(string.Join(".", partitionKeyPath.Trim('/').Split('/')));
                    options.PartitionKey = keyToken == null || keyToken.Type == JTokenType.Null
                        ? PartitionKey.None
                        : new PartitionKey(((JValue)keyToken).Value);
                }

                try
                {
                    response.TotalRequestUnitsConsumed += await writeAsync(body, options, enableUpsert, disableAutomaticIdGeneration, cancellationToken);
                    response.NumberOfDocumentsImported++;
                }
                catch (DocumentClientException ex) when (ex.StatusCode == HttpStatusCode.BadRequest || ex.StatusCode == HttpStatusCode.RequestEntityTooLarge)
                {
                    response.TotalRequestUnitsConsumed += ex.RequestCharge;
                    response.BadInputDocuments.Add(document);
                }
                catch (Exception ex) when (!(ex is OperationCanceledException))
                {
                    var key = ex.GetType().FullName + ex.Message;
                    if (!failures.TryGetValue(key, out var failure))
                    {
                        failure = new BulkImportFailure(ex);
                        failures.Add(key, failure);
                        response.FailedImports.Add(failure);
                    }
                    failure.DocumentsFailedToImport.Add(json);
                }
            }

            return response;
        }

        /// <summary>Writes one document, waiting and trying again while the server throttles.</summary>
        private async Task<double> writeAsync(JObject body, RequestOptions options, bool enableUpsert, bool disableAutomaticIdGeneration, CancellationToken cancellationToken)
        {
            double charge = 0;
            while (true)
            {
                try
                {
                    var written = enableUpsert
                        ? await _client.UpsertDocumentAsync(_collection.SelfLink, body, options, disableAutomaticIdGeneration, cancellationToken)
                        : await _client.CreateDocumentAsync(_collection.SelfLink, body, options, disableAutomaticIdGeneration, cancellationToken);
                    return charge + written.RequestCharge;
                }
                catch (DocumentClientException ex) when ((int?)ex.StatusCode == TooManyRequests)
                {
                    charge += ex.RequestCharge;
                    await Task.Delay(ex.RetryAfter, cancellationToken);
                }
            }
        }
    }
}

/*
 * Hands out two lazily built Cosmos DB clients that share the endpoint, key and custom JSON
 * serializer from the injected options: one for ordinary calls and one with bulk execution
 * switched on, each with its own throttling retry limits. Both getters call initClient, which
 * builds both clients in one go. The first request for either one creates the pair, and later
 * calls reuse them.
 */
using Microsoft.Azure.Cosmos;
using Microsoft.Azure.Cosmos.Fluent;
using Microsoft.Extensions.Options;
using System;

namespace MivaVex.SecurityManager.Repository.CosmosDbInfrastructure
{
    public class CosmosDbAccessor : ICosmosDbAccessor
    {
        private readonly IOptions<CosmosDbOptions> _options;

        private CosmosClient _cosmosClient;
        private CosmosClient _cosmosBulkClient;

        public CosmosDbAccessor(IOptions<CosmosDbOptions> options)
        {
            _options = options;
        }

        /// <summary>
        /// Returns a the CosmosClient, instantiating it if necessary
        /// </summary>
        public CosmosClient GetClient()
        {
            if (_cosmosClient == null)
            {
                initClient();
            }
            return _cosmosClient;
        }

        public CosmosClient GetBulkClient()
        {
            if (_cosmosBulkClient == null)
            {
                initClient();
            }
            return _cosmosBulkClient;
        }

        private void initClient()
        {
            // With no options injected, the first getter call throws here and no client is built.
            if (_options == null)
            {
                throw new Exception($"No {nameof(CosmosDbOptions)} provided.");
            }

            var cosmosClientBuilder = new CosmosClientBuilder(_options.Value.Endpoint, _options.Value.Key)
                .WithCustomSerializer(new CustomCosmosJsonNetSerializer())
                .WithThrottlingRetryOptions(TimeSpan.FromSeconds(_options.Value.MaxThrottleRetryWaitTimeSeconds),
                    _options.Value.MaxThrottleRetryAttempts);
            _cosmosClient = cosmosClientBuilder.Build();

            // This client has the same settings as the plain one plus bulk execution and the
            // larger bulk retry budget. With the constructor defaults that is 600 seconds and
            // 40000 attempts, against 120 seconds and 18.
            var cosmosClientBuilderBulk = new CosmosClientBuilder(_options.Value.Endpoint, _options.Value.Key)
                .WithCustomSerializer(new CustomCosmosJsonNetSerializer())
                .WithBulkExecution(true)
                .WithThrottlingRetryOptions(TimeSpan.FromSeconds(_options.Value.MaxBulkThrottleRetryWaitTimeSeconds), _options.Value.MaxBulkThrottleRetryAttempts);
            _cosmosBulkClient = cosmosClientBuilderBulk.Build();
        }
    }
}

using System;
using System.Collections.Concurrent;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Azure.Messaging.ServiceBus;
using Azure.Messaging.ServiceBus.FileQueues;

namespace MivaVex.Point.AzureServiceBus
{
    /// <summary>
    /// With a Service Bus connection string the queues are Azure Service Bus queues. Without one
    /// (outside a SaaS installation) they are folders of message files under the folder that the
    /// "ServiceBusQueuesFolder" app setting names, so that the processes on one machine reach each
    /// other.
    /// </summary>
    public class DefaultAzureServiceBusProvider : IAzureServiceBusProvider
    {
        public const string QueuesFolderKeyName = "ServiceBusQueuesFolder";
        public const string PriorityPropertyName = "Priority";

        private readonly ServiceBusClient _serviceBusClient;
        private readonly FileQueueClient _fileQueueClient;
        /// <summary>
        /// One sender per queue name, created on first send and reused after that. Under a race,
        /// GetOrAdd can run the factory twice and keep only one result.
        /// </summary>
        private readonly ConcurrentDictionary<string, ServiceBusSender> _senders = new ConcurrentDictionary<string, ServiceBusSender>();
        private readonly ConcurrentDictionary<string, FileQueueSender> _fileSenders = new ConcurrentDictionary<string, FileQueueSender>();
        /// <summary>
        /// Holds the running processor for each queue name. A later start on the same name replaces
        /// the entry.
        /// </summary>
        private readonly ConcurrentDictionary<string, object> _processors = new ConcurrentDictionary<string, object>();

        public DefaultAzureServiceBusProvider(string serviceBusEndpoint)
        {
            // Exactly one of the two clients is set, and every method branches on whether
            // _serviceBusClient is null.
            if (!string.IsNullOrEmpty(serviceBusEndpoint))
            {
                _serviceBusClient = new ServiceBusClient(serviceBusEndpoint);
            }
            else
            {
                // A missing folder setting throws here, at construction, not at the first send.
                _fileQueueClient = new FileQueueClient(getQueuesFolder());
            }
        }

        public async Task SendAsync(string queueName, string subject, string body, int priority)
        {
            if (_serviceBusClient != null)
            {
                var message = new ServiceBusMessage(body) { Subject = subject };
                // Priority travels only as an application property for the receiver to read; file
                // messages carry it as a field.
                message.ApplicationProperties[PriorityPropertyName] = priority;
                await _senders.GetOrAdd(queueName, _serviceBusClient.CreateSender).SendMessageAsync(message).ConfigureAwait(false);
                return;
            }

            await _fileSenders.GetOrAdd(queueName, _fileQueueClient.CreateSender)
                .SendMessageAsync(new FileQueueMessage { Subject = subject, Body = body, Priority = priority })
                .ConfigureAwait(false);
        }

        public async Task StartReceivingAsync(string queueName, int maxConcurrentCalls, Func<string, string, Task<bool>> handleMessage)
        {
            if (_serviceBusClient != null)
            {
                // With auto-complete off, only the handler's result settles a message. If the
                // handler throws, the message stays unsettled until its lock expires and is then
                // delivered again.
                var processor = _serviceBusClient.CreateProcessor(queueName, new ServiceBusProcessorOptions
                {
                    MaxConcurrentCalls = maxConcurrentCalls,
                    AutoCompleteMessages = false
                });
                processor.ProcessMessageAsync += async args =>
                {
                    // Body.ToString() decodes the body as UTF-8. A result of true completes the
                    // message. A result of false abandons it, so it is delivered again and its
                    // delivery count rises.
                    if (await handleMessage(args.Message.Subject, args.Message.Body.ToString()).ConfigureAwait(false))
                    {
                        await args.CompleteMessageAsync(args.Message).ConfigureAwait(false);
                    }
                    else
                    {
                        await args.AbandonMessageAsync(args.Message).ConfigureAwait(false);
                    }
                };
                // Errors are only traced, and the processor keeps running.
                processor.ProcessErrorAsync += args =>
                {
                    Trace.TraceError($"Service Bus queue {queueName}: {args.Exception}");
                    return Task.CompletedTask;
                };
                _processors[queueName] = processor;
                await processor.StartProcessingAsync().ConfigureAwait(false);
                return;
            }

            var fileProcessor = _fileQueueClient.CreateProcessor(queueName, maxConcurrentCalls);
            fileProcessor.ProcessMessageAsync = message => handleMessage(message.Subject, message.Body);
            fileProcessor.ProcessErrorAsync = exception => Trace.TraceError($"Queue {queueName}: {exception}");
            _processors[queueName] = fileProcessor;
            await fileProcessor.StartProcessingAsync().ConfigureAwait(false);
        }

        private static string getQueuesFolder()
        {
            var folder = ConfigurationManager.AppSettings[QueuesFolderKeyName];
            if (string.IsNullOrEmpty(folder))
            {
                throw new ConfigurationErrorsException($"Without a Service Bus endpoint the app setting {QueuesFolderKeyName} must name the folder that holds the queues.");
            }

            // Environment variables are expanded, and a relative path resolves against this
            // process's current directory. Processes that should share queues must therefore
            // arrive at the same full path.
            return Path.GetFullPath(Environment.ExpandEnvironmentVariables(folder));
        }
    }
}

/*
 * Builds the queue list that the command bus uses for the backend role. Each entry pairs a queue
 * name with a delegate for how many messages may be handled at once, and one entry is flagged
 * write-only. Concurrency values are delegates rather than fixed numbers, so a value is read
 * whenever the delegate is invoked, not once when these options are built.
 */
using System.Collections.Generic;
using MivaVex.Point.AzureServiceBus.Options;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.TaskMaster;

namespace MivaVex.SecurityManager.Application.Bus
{
    /// <summary>
    /// Command bus options for the Backend service. This service has the execution threads of the queues
    /// where we pull from.
    /// </summary>
    class BEAppServiceCommandBusOptions : ICommandBusOptions
    {
        public BEAppServiceCommandBusOptions(ISettingsService settingsService)
        {
            // The groups sync queue allows 4 concurrent calls and most others allow 1. The
            // SharePoint sync queue instead takes a delegate from the settings service, so its
            // limit can differ between reads. The application sync queue is marked write-only
            // here.
            Queues = new List<QueueParameters>
            {
                new QueueParameters {QueueName = Parameters.ServiceBusGroupsSyncQueueName, MaxConcurrentCalls = () => 4},
                new QueueParameters {QueueName = Parameters.ServiceBusUsersSyncQueueName, MaxConcurrentCalls = () => 1},
                new QueueParameters {QueueName = Parameters.ServiceBusSharePointSyncQueueName, MaxConcurrentCalls = settingsService.MaxConcurrentSharePointWorkers },
                new QueueParameters {QueueName = Parameters.ServiceBusAutoDiscoverySyncQueueName, MaxConcurrentCalls = () => 1},
                new QueueParameters {QueueName = Parameters.ServiceBusTaskMasterSyncQueueName, MaxConcurrentCalls = () => 1},
                new QueueParameters {QueueName = Parameters.ApplicationSyncQueueName, MaxConcurrentCalls = () => 1, IsWriteOnly = true},
                new QueueParameters {QueueName = Parameters.ServiceBusGlobalAdminsSyncQueueName, MaxConcurrentCalls = () => 1},
                new QueueParameters {QueueName = Parameters.ServiceBusUnusedContentSyncQueueName, MaxConcurrentCalls = () => 1},
                new QueueParameters {QueueName = Parameters.BackendSyncQueueName, MaxConcurrentCalls = () => 1},
            };
        }

        public List<QueueParameters> Queues { get; set; }
    }
}

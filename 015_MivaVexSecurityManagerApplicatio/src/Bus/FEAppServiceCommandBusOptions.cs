using System.Collections.Generic;
using MivaVex.Point.AzureServiceBus.Options;
using MivaVex.SecurityManager.Business.Audit;
using MivaVex.SecurityManager.Business.Security;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.TaskMaster;

namespace MivaVex.SecurityManager.Application.Bus
{
    /// <summary>
    /// Command bus options for Application services, since these no longer need to execute
    /// Worker jobs, only need a handle to post queue messages and accept from the backend role.
    /// </summary>
    class FEAppServiceCommandBusOptions : ICommandBusOptions
    {
        /// <summary>
        /// The front end only publishes to the write-only queues, which the backend options
        /// consume. It pulls from the application sync queue with 4 concurrent calls and from the
        /// report export queue with 1.
        /// </summary>
        public FEAppServiceCommandBusOptions(ISettingsService settingsService)
        {
            // A queue marked write-only here is the one the backend options list as readable, and
            // the reverse, so both sides must keep matching queue names.
            Queues = new List<QueueParameters>
            {
                new QueueParameters { QueueName = Parameters.ServiceBusSharePointSyncQueueName, IsWriteOnly = true },
                new QueueParameters { QueueName = Parameters.ServiceBusAutoDiscoverySyncQueueName, MaxConcurrentCalls = () => 1, IsWriteOnly = true },
                new QueueParameters { QueueName = Parameters.ServiceBusTaskMasterSyncQueueName, IsWriteOnly = true },
                new QueueParameters { QueueName = Parameters.ApplicationSyncQueueName, MaxConcurrentCalls = () => 4 },
                new QueueParameters { QueueName = Parameters.ServiceBusReportExportQueueName, MaxConcurrentCalls = () => 1 },
                new QueueParameters { QueueName = Parameters.BackendSyncQueueName, MaxConcurrentCalls = () => 1, IsWriteOnly = true }
            };
        }

        public List<QueueParameters> Queues { get; set; }
    }
}

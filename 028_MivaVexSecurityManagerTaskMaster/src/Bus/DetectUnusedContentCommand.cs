/*
 * Bus command naming a tenant for unused-content detection, with its last refresh time stored in
 * the inherited LastRefresh.
 */
using MivaVex.SecurityManager.ServiceBus.Abstractions;
using System;

namespace MivaVex.SecurityManager.TaskMaster.Bus
{
    public class DetectUnusedContentCommand : ServiceBusCommand
    {
        public int TenantId { get; }

        public DetectUnusedContentCommand(int tenantID, DateTime? lastRefresh)
        {
            TenantId = tenantID;
            LastRefresh = lastRefresh;
        }

        public override string Name
        {
            get
            {
                return nameof(DetectUnusedContentCommand);
            }
        }
    }
}

/*
 * Carries the tenant database id and an optional last refresh time as a named bus command that
 * asks the unused-content worker to run detection.
 */
using System;
using MivaVex.SecurityManager.ServiceBus.Abstractions;

namespace MivaVex.SecurityManager.UnusedContentWorker.Bus
{
    public class DetectUnusedContentCommand : ServiceBusCommand
    {
        public int TenantId { get; }

        public DetectUnusedContentCommand(int tenantID, DateTime? lastRefresh): base()
        {
            TenantId = tenantID;
            // LastRefresh is set on the command alongside the tenant id, and stays null when the
            // sender passes none.
            LastRefresh = lastRefresh;
        }
        

        public override string Name => "DetectUnusedContentCommand";
    }
}

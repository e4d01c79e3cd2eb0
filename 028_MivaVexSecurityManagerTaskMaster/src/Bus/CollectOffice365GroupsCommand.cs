/*
 * Internal bus command for collecting a tenant's Office 365 groups. It starts with an empty map
 * from group id to refresh time, filled after construction because the constructor takes no
 * groups.
 */
using MivaVex.SecurityManager.ServiceBus.Abstractions;
using System;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.TaskMaster.Bus
{
    internal class CollectOffice365GroupsCommand : ServiceBusCommand
    {
        public int TenantId { get; }
        /// <summary>
        /// Getter-only, but the dictionary itself is mutable and is filled in place; keys are
        /// unique, so each group appears at most once.
        /// </summary>
        public Dictionary<Guid, DateTime?> GroupIdRefreshDictionary { get; }
        public CollectOffice365GroupsCommand(int tenantId)
        {
            TenantId = tenantId; 
            GroupIdRefreshDictionary = new Dictionary<Guid, DateTime?>();
        }

        public override string Name
        {
            get
            {
                return nameof(CollectOffice365GroupsCommand);
            }
        }
    }
}

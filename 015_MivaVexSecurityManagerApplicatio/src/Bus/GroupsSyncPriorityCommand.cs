/*
 * Bus command naming a tenant, a group and an optional site for a group sync, plus optional extra
 * site ids.
 */
using System;
using System.Collections.Generic;
using MivaVex.SecurityManager.ServiceBus.Abstractions;

namespace MivaVex.SecurityManager.Application.Bus
{
    public class GroupsSyncPriorityCommand: ServiceBusCommand
    {
        public int TenantId { get; }
        public Guid GroupId { get; }
        public int? SiteId { get; }
        /// <summary>
        /// Defaults to null when the caller omits it, and, unlike the other properties, it can be
        /// replaced after construction.
        /// </summary>
        public IEnumerable<int> AdditionalSiteIds { get; set; }
        public GroupsSyncPriorityCommand(int tenantId, Guid groupId, int? siteId, IEnumerable<int> additionalSiteIds = null)
        {
            TenantId = tenantId;
            GroupId = groupId;
            SiteId = siteId;
            AdditionalSiteIds = additionalSiteIds;
            // Every instance of this command is marked as manually triggered.
            IsManualTriggered = true;
        }
        public override string Name => "GroupsSyncPriorityCommand";
    }
}

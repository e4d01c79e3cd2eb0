/*
 * Bus command asking for a priority sync of one group, optionally with a main site and further
 * sites; GroupsSyncPriorityCommandHandler turns it into refresh requests.
 */
using MivaVex.SecurityManager.ServiceBus.Abstractions;
using System;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.TaskMaster.Bus
{
    public class GroupsSyncPriorityCommand : ServiceBusCommand
    {
        public int TenantId { get; }

        public Guid GroupId { get; }

        public int? SiteId { get; }

        /// <summary>
        /// Null by default, in which case the handler requests no extra sites; it stays settable
        /// after construction.
        /// </summary>
        public IEnumerable<int> AdditionalSiteIds { get; set; }

        public GroupsSyncPriorityCommand(int tenantId, Guid groupId, int? siteId, IEnumerable<int> additionalSiteIds = null)
        {
            TenantId = tenantId;
            GroupId = groupId;
            SiteId = siteId;
            AdditionalSiteIds = additionalSiteIds;
        }

        public override string Name
        {
            get { return nameof(GroupsSyncPriorityCommand); }
        }
    }
}

/*
 * Options for creating inactive content tasks, filled in by the constructor. The two dates are
 * get-only and cannot change after construction, while SiteIds can still be replaced.
 */
using System;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Base.DTO.Tasks.CreationOptions
{
    public class InactiveContentTaskCreationOptions : BaseTaskCreationOptions
    {
        public IEnumerable<int> SiteIds { get; set; }
        public DateTime RequestDate { get; }
        public DateTime DueDate { get; }

        /// <summary>
        /// siteIds is stored as given rather than copied, so a lazy sequence is only enumerated
        /// when a caller reads it later.
        /// </summary>
        public InactiveContentTaskCreationOptions(int tenantId, DateTime requestDate, DateTime dueDate, IEnumerable<int> siteIds)
        {
            TenantId = tenantId;
            RequestDate = requestDate;
            DueDate = dueDate;
            SiteIds = siteIds;
        }
    }
}

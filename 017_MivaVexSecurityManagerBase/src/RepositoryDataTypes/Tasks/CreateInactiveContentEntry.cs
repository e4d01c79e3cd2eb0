using System;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Tasks
{
    /// <summary>
    /// What the repository needs to create inactive content review tasks for the given sites.
    /// </summary>
    public class CreateInactiveContentEntry
    {
        public int TenantId { get; set; }
        public DateTime RequestDate { get; set; }
        public DateTime DueDate { get; set; }
        public List<int> SiteIds { get; set; }
    }
}

/*
 * Pairs two integer ID sequences, one for sites and one for group database records.
 */
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Business.Services.Models
{
    public class LifecycleManagementActionResult
    {
        public IEnumerable<int> SiteId { get; set; }

        public IEnumerable<int> GroupDatabaseId { get; set; }
    }
}

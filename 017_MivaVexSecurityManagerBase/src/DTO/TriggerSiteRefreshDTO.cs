/*
 * Request to refresh sites and groups in a tenant and move them to a new state.
 */
using MivaVex.SecurityManager.Base.Enums;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Base.DTO
{
    public class TriggerSiteRefreshDTO
    {
        public int TenantId { get; set; }

        public List<int> SiteIds { get; set; }

        public List<int> GroupIds { get; set; }

        public SiteStateEnum NewState { get; set; }

        /// <summary>
        /// Starts both lists empty, so callers can add ids without checking for null.
        /// </summary>
        public TriggerSiteRefreshDTO()
        {
            SiteIds = new List<int>();
            GroupIds = new List<int>();
        }
    }
}

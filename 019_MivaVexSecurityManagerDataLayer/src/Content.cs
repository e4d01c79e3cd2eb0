/*
 * Tracks one content item by a string Id and Uri for a tenant: its type, creation and expiry
 * dates, the start and end of the time window it covers, when it was collected, whether and when
 * it was processed, and an error code.
 */
using System;

namespace MivaVex.SecurityManager.DataLayer
{
    public class Content
    {
        public string Id { get; set; }
        public string Uri { get; set; }
        public string Type { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime ExpirationDate { get; set; }
        public bool IsProcessed { get; set; }
        public DateTime DateCollected { get; set; }
        public DateTime? DateProcessed { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public string ErrorCode { get; set; }
        /// <summary>
        /// Tenant key behind the Tenant navigation below.
        /// </summary>
        public int TentantId { get; set; }

        public virtual Tenant Tenant { get; set; }
    }
}

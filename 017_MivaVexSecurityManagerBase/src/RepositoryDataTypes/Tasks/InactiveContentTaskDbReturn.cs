/*
 * Holds one inactive-content task row as read from the database, with last-activity times per
 * service and the completing user as a string.
 */
using System;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Tasks;
using MivaVex.SecurityManager.Base.Utilities;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Tasks
{
    public class InactiveContentTaskDbReturn
    {
        public int Id { get; set; }
        public int SiteId { get; set; }
        public string ResourceDisplayName { get; set; }
        public DateTime RequestDate { get; set; }
        public DateTime DueDate { get; set; }
        public InactiveContentActionsEnum? CompletedAction { get; set; }
        public TaskStatusEnum TaskStatus { get; set; }
        public string CompletedBy { get; set; }
        public DateTime? CompletedOn { get; set; }
        public DateTime? SharePointLastActivity { get; set; }
        public DateTime? ExchangeLastActivity { get; set; }
        public DateTime? TeamsLastActivity { get; set; }
        public DateTime? YammerLastActivity { get; set; }
        /// <summary>
        /// Recomputed on every read by passing all four per-service timestamps to
        /// DateTimeUtils.MaxOrNull, so it reflects later changes to any of them.
        /// </summary>
        public DateTime? LastActivity => DateTimeUtils.MaxOrNull(
            SharePointLastActivity,
            ExchangeLastActivity,
            TeamsLastActivity,
            YammerLastActivity);
    }
}

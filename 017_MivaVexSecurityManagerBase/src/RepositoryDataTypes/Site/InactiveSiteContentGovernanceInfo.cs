/*
 * Holds the state of one site's inactive-content governance task: the site, its owner, the task
 * status and dates, the last activity per service and the storage used.
 */
using System;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Tasks;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Site
{
    public class InactiveSiteContentGovernanceInfo
    {
        public int DatabaseId { get; set; }
        public SiteTypeEnum SiteType { get; set; }
        public string SiteName { get; set; }
        public int OwnerId { get; set; }
        public TaskStatusEnum Status { get; set; }
        public DateTime DueDate { get; set; }
        public DateTime RequestDate { get; set; }
        public double? StorageUsedMB { get; set; }
        public DateTime? SharePointLastActivity { get; set; }
        public DateTime? ExchangeLastActivity { get; set; }
        public DateTime? TeamsLastActivity { get; set; }
        public DateTime? YammerLastActivity { get; set; }
        public SiteStateEnum State { get; set; }
        /// <summary>
        /// CompletedAction, CompletedBy and CompletedOn are each nullable on their own; nothing
        /// here keeps them set or cleared together.
        /// </summary>
        public InactiveContentActionsEnum? CompletedAction { get; set; }
        public int? CompletedBy { get; set; }
        public DateTime? CompletedOn { get; set; }
        public int? TaskId { get; set; }
        public int? GroupDatabaseId { get; set; }
        public string Comment { get; set; }
    }
}

/*
 * Review record for one inactive site: ids for the record, site and tenant, the task status,
 * request and due dates, and the site type; CompletedBy and CompletedAction are nullable and stay
 * null until set.
 */
using System;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Tasks;

namespace MivaVex.SecurityManager.Base.DTO
{
    public class InactiveContentSiteReviewDTO
    {
        public int Id { get; set; }

        public int SiteId { get; set; } 

        public int TenantId { get; set; }

        public TaskStatusEnum Status { get; set; }

        public DateTime RequestDate { get; set; }

        public DateTime DueDate { get; set; }
        
        public int? CompletedBy { get; set; }

        public InactiveContentActionsEnum? CompletedAction { get; set; }

        public SiteTypeEnum SiteType { get; set; }
    }
}

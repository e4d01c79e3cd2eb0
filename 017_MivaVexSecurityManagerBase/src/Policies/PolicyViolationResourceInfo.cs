/*
 * Flat record of one resource affected by a policy violation, with its policy type, name, URL,
 * task status, entity and site type, and account state. The CompletedBy fields, CompletedOn and
 * AccountEnabled are nullable, so an open item can leave them unset.
 */
using System;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Policies;
using MivaVex.SecurityManager.Base.Enums.Tasks;

namespace MivaVex.SecurityManager.Base.Policies
{
    public class PolicyViolationResourceInfo
    {
        public int PolicyViolationId { get; set; }
        public PolicyTypeEnum PolicyType { get; set; }
        public int ResourceId { get; set; }
        /// <summary>
        /// Kept as a raw string; this class does not parse it.
        /// </summary>
        public string PolicyOptions { get; set; }
        public string ResourceName { get; set; }
        public string URL { get; set; }
        public TaskStatusEnum Status { get; set; }
        public DateTime RequestedDate { get; set; }
        public EntityTypeEnum EntityType { get; set; }
        public SiteTypeEnum SiteType { get; set; }
        public bool? AccountEnabled { get; set; }
        public bool IsDeleted { get; set; }
        public string Email { get; set; }
        public int? CompletedByPrincipalId { get; set; }
        public PrincipalTypeEnum? CompletedByPrincipalType { get; set; }
        public string CompletedByDisplayName { get; set; }
        public DateTime? CompletedOn { get; set; }
        public string Comment { get; set; }
    }
}

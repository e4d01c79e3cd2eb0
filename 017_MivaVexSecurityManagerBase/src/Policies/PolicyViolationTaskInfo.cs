/*
 * Flat record of a policy violation task for a tenant, user and resource, with stage, resource
 * type, policy type, dates and status. Policy options stay a JSON string, and only CompletedOn is
 * nullable.
 */
using System;
using MivaVex.SecurityManager.Base.Enums.Policies;
using MivaVex.SecurityManager.Base.Enums.Tasks;

namespace MivaVex.SecurityManager.Base.Policies
{
    public class PolicyViolationTaskInfo
    {
        public int TenantId { get; set; }
        public int TaskId { get; set; }
        public int UserId { get; set; }
        public int PolicyViolationId { get; set; }
        public int ResourceId { get; set; }
        public int Stage { get; set; }
        public PolicyResourceTypeEnum ResourceType { get; set; }
        public string PolicyOptionsJson { get; set; }
        public PolicyTypeEnum PolicyType { get; set; }
        public DateTime RequestedOn { get; set; }
        public DateTime DueDate { get; set; }
        public DateTime? CompletedOn { get; set; }
        public TaskStatusEnum Status { get; set; }
    }
}

/*
 * Records one policy violation on a resource: its policy type, task status, current step, policy
 * options as JSON text, resource id and type, and optional completion time, completer and comment.
 * Its logs and tasks sit in two collections that the constructor starts empty.
 */
using System;
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.Enums.Policies;
using MivaVex.SecurityManager.Base.Enums.Tasks;

namespace MivaVex.SecurityManager.DataLayer
{
    public partial class PolicyViolation
    {
        public PolicyViolation()
        {
            PolicyViolationLogs = new HashSet<PolicyViolationLog>();
            PolicyViolationTasks = new HashSet<PolicyViolationTask>();
        }
    
        public int Id { get; set; }
        public int TenantId { get; set; }
        public PolicyTypeEnum Type { get; set; }
        public TaskStatusEnum Status { get; set; }
        public System.DateTime CreatedOn { get; set; }
        /// <summary>
        /// This is a short, so the step value can run only from -32768 to 32767.
        /// </summary>
        public short CurrentStep { get; set; }
        public string PolicyOptionsJson { get; set; }
        public int ResourceId { get; set; }
        public PolicyResourceTypeEnum ResourceType { get; set; }
        /// <summary>
        /// CompletedOn and CompletedBy are nullable separately, and nothing here sets them together
        /// or with Status.
        /// </summary>
        public Nullable<System.DateTime> CompletedOn { get; set; }
        public Nullable<int> CompletedBy { get; set; }
        public string Comment { get; set; }

        public virtual Principal Principal { get; set; }
        public virtual Tenant Tenant { get; set; }
        public virtual ICollection<PolicyViolationLog> PolicyViolationLogs { get; set; }
        public virtual ICollection<PolicyViolationTask> PolicyViolationTasks { get; set; }
    }
}

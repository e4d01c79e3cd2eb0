/*
 * Flat record linking a task and a principal to a policy violation, with task status, contact
 * details, request and due dates and a step number. IsAccountEnabled is nullable, unlike
 * IsDeleted.
 */
using System;
using MivaVex.SecurityManager.Base.Enums.Tasks;

namespace MivaVex.SecurityManager.Base.Policies
{
    public class PolicyViolationResolverInfo
    {
        public int TaskId { get; set; }
        public int PrincipalId { get; set; }
        public TaskStatusEnum TaskStatus { get; set; }
        public string DisplayName { get; set; }
        public bool? IsAccountEnabled { get; set; }
        public bool IsDeleted { get; set; }
        public string Email { get; set; }
        public DateTime RequestedOn { get; set; }
        public DateTime DueDate { get; set; }
        public int Step { get; set; }
        public int PolicyViolationId { get; set; }
    }
}

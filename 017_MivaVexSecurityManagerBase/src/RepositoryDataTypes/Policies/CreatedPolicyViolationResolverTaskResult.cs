/*
 * Row type linking PolicyViolationId, TaskId and PrincipalId, with that principal's email, display
 * name and the task's due date.
 */
using System;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Policies
{
    public class CreatedPolicyViolationResolverTaskResult
    {
        public int PolicyViolationId { get; set; } 
        public int TaskId { get; set; }
        public int PrincipalId { get; set; }
        public string EmailAddress { get; set; }
        public string DisplayName { get; set; }
        public DateTime DueDate { get; set; }
    }
}

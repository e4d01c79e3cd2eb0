/*
 * Abstract base for policy enforcement tasks that adds a violation id, a resource display name, a
 * policy type and a due date to TaskDTO, while subclasses override Category with a fixed value.
 */
using System;
using MivaVex.SecurityManager.Base.Enums.Policies;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Tasks.PolicyEnforcement
{
    [TypeScript]
    public abstract class PolicyEnforcementTaskDTO : TaskDTO
    {
        public int PolicyViolationId { get; set; }
        public string ResourceDisplayName { get; set; }
        public PolicyTypeEnum PolicyType { get; set; }
        public DateTime DueDate { get; set; }
    }
}

using MivaVex.SecurityManager.Base.Notifier.DTO;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using System;

namespace MivaVex.SecurityManager.Base.DTO.Policies.Actions
{
    /// <summary>
    /// Shared fields for actions taken on a policy violation, naming the violation and tenant they
    /// apply to.
    /// </summary>
    [TypeScript]
    public class PolicyBaseActionDTO : BaseActionDTO
    {
        /// <summary>
        /// Policy Violation Id
        /// </summary>
        public int PolicyViolationId { get; set; }

        /// <summary>
        /// Tenant Guid
        /// </summary>
        public string TenantGuid { get; set; }

        /// <summary>
        /// Comment
        /// </summary>
        [TypeScriptIsNullable]
        public string Comment { get; set; }
    }
}

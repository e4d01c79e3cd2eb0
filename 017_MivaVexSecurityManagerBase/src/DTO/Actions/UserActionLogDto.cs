/*
 * Record of one user action job for a principal in a tenant, with its job type, state, initial
 * details, and a start time plus an optional end time; the class is marked for TypeScript
 * generation.
 */
using MivaVex.SecurityManager.Base.Enums;
using System;

namespace MivaVex.SecurityManager.Base.DTO.Actions
{
    [TypeScriptGenerationAttribute.TypeScript]
    public class UserActionLogDto
    {
        public int TenantId { get; set; }
        public int Id { get; set; }
        public ProgressJobTypeEnum Type { get; set; }
        public int PrincipalId { get; set; }
        public string PrincipalName { get; set; }
        public bool IsPrincipalDeleted { get; set; }
        public bool IsExternalUser { get; set; }
        [TypeScriptGenerationAttribute.TypeScriptIsNullable]
        public bool? SignInEnabled { get; set; }
        public PrincipalTypeEnum PrincipalType { get; set; }
        public ProgressActionStateEnum State { get; set; }
        public string InitialDetails { get; set; }
        public DateTime ExecutionStartTime { get; set; }
        /// <summary>
        /// Nullable, and the attribute marks it nullable in the generated TypeScript as well, so
        /// entries without an end time are allowed.
        /// </summary>
        [TypeScriptGenerationAttribute.TypeScriptIsNullable]
        public DateTime? ExecutionEndTime { get; set; }
        public UserActionScopeEnum? Scope { get; set; }
    }
}

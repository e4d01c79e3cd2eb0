/*
 * Carries the options the settings page edits for expiring external users, as a PolicyOptionsDTO
 * subclass that the TypeScript attribute marks for export.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Policies
{
    /// <summary>
    /// ExternalUsersExpirationPolicyOptions as the settings page edits them.
    /// </summary>
    [TypeScript]
    public class ExternalUsersExpirationPolicyOptionsDTO : PolicyOptionsDTO
    {
        public bool IsOnlyInactiveUsers { get; set; }
        public int UserInactiveDays { get; set; }
        public int IncludeUserInFlowMonths { get; set; }
    }
}

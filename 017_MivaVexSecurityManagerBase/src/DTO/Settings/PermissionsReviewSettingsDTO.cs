/*
 * Gathers the permissions review settings: an enabled flag, a no-assigned-policies flag, the
 * schedule, and optional email and policy sections from the PermissionsReview namespace.
 */
using MivaVex.SecurityManager.Base.DTO.Settings.PermissionsReview;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Settings
{
    [TypeScript]
    public class PermissionsReviewSettingsDTO
    {
        /// <summary>
        /// These two flags are nullable, so each can be absent as well as true or false.
        /// </summary>
        [TypeScriptIsNullable]
        public bool? IsCollaboratorsEnabled { get; set; }
        [TypeScriptIsNullable]
        public bool? IsEmailConfigured { get; set; }
        public bool IsEnabled { get; set; }
        public bool HasNoAssignedPolicies { get; set; }
        public PermissionsReviewScheduleDTO Schedule { get; set; }
        [TypeScriptIsNullable]
        public PermissionsReviewEmailSettingsDTO EmailSettings { get; set; }

        [TypeScriptIsNullable]
        public PermissionsReviewPoliciesSettingsDTO PolicySettings { get; set; }
    }
}

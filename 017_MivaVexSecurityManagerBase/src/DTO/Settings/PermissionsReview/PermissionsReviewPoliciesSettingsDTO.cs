/*
 * Holds the number of review policies, the number of policy reviewers, and an optional default
 * policy id that may be null.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Settings.PermissionsReview
{
    [TypeScript]
    public class PermissionsReviewPoliciesSettingsDTO
    {
        [TypeScriptIsNullable]
        public int NumberOfPolicies { get; set; }
        [TypeScriptIsNullable]
        public int NumberOfPolicyReviewers { get; set; }
        [TypeScriptIsNullable]
        public int? DefaultPolicyId { get; set; }
    }
}

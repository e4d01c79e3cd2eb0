/*
 * Holds a review scope and a content level, the same two enum types that
 * PermissionsReviewPolicyDto uses.
 */
using MivaVex.SecurityManager.Base.Enums.Filters;
using MivaVex.SecurityManager.Base.Enums.Tasks.Policies;

namespace MivaVex.SecurityManager.Base.DTO.Tasks.Policy
{
    public class PermissionsReviewPolicyConfigDTO
    {
        public ReviewScopeEnum ReviewScope { get; set; }
        public ContentLevelDisplayEnum ContentLevel { get; set; }
    }
}

/*
 * Gathers governance page state: which task categories are enabled, as an integer-keyed lookup,
 * plus completed and manually requested permission reviews and one active scheduled review.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Tasks
{
    [TypeScript]
    public class GovernanceOverviewDTO
    {
        public Dictionary<int, bool> IsTaskCategoryEnabled { get; set; }

        [TypeScriptIsNullable]
        public IEnumerable<GovernancePermissionsReviewDTO> CompletedPermissionsReviews { get; set; } 

        [TypeScriptIsNullable]
        public IEnumerable<GovernancePermissionsReviewDTO> ActiveManuallyRequestedPermissionsReviews { get; set; }

        /// <summary>
        /// Holds at most one review, unlike the two nullable collections above it.
        /// </summary>
        [TypeScriptIsNullable]
        public GovernanceActiveScheduledPermissionsReviewDTO ActivePermissionReview { get; set; }
    }
}

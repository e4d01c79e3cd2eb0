/*
 * Reports whether another user has already completed a site permissions review, with that user's
 * display name and completion time, both nullable.
 */
using System;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Tasks
{
    [TypeScript]
    public class CompletedSitePermissionsReviewInfoDTO
    {
        public bool IsAlreadyCompletedByAnotherUser { get; set; }

        [TypeScriptIsNullable]
        public string UserDisplayName { get; set; }

        [TypeScriptIsNullable]
        public DateTime? CompletedOn { get; set; }
    }
}

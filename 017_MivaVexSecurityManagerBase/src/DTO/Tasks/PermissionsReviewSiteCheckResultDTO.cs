/*
 * Result of checking a site's permissions review: the review id, task status, who completed it and
 * when, detected permission changes, and an optional review scope and content level.
 */
using System;
using MivaVex.SecurityManager.Base.Enums.Filters;
using MivaVex.SecurityManager.Base.Enums.Tasks;
using MivaVex.SecurityManager.Base.Enums.Tasks.Policies;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Tasks
{
    [TypeScript]
    public class PermissionsReviewSiteCheckResultDTO
    {
        public int PermissionsReviewId { get; set; }

        public TaskStatusEnum Status { get; set; }

        [TypeScriptIsNullable]
        public string CompletedBy { get; set; }

        [TypeScriptIsNullable]
        public DateTime? CompletedOn { get; set; }

        /// <summary>
        /// Not marked nullable for TypeScript, unlike the completion fields, though each of its own
        /// three fields may be null.
        /// </summary>
        public PermissionsChangesDetectionDTO PermissionChanges { get; set; }

        [TypeScriptIsNullable]
        public ReviewScopeEnum? ReviewScope { get; set; }

        [TypeScriptIsNullable]
        public ContentLevelDisplayEnum? ContentLevel { get; set; }
    }
}

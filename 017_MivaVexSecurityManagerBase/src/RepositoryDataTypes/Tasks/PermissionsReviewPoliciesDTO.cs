/*
 * Describes one permissions-review policy: its scope, recurrence, next run, enabled flag, who
 * created and last changed it, its content level, and which SharePoint role reviews each kind of
 * site.
 */
using System;
using MivaVex.SecurityManager.Base.Enums.Filters;
using MivaVex.SecurityManager.Base.Enums.Tasks.Policies;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Tasks
{
    [TypeScript]
    public class PermissionsReviewPoliciesDTO
    {
        public int Id { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Marked [TypeScriptIsNullable] like LastModifiedById; the nullable dates NextReviewUTC
        /// and LastModifiedOnUTC carry no such mark.
        /// </summary>
        [TypeScriptIsNullable] public int? CreatedById { get; set; }
        public string CreatedBy { get; set; }
        public ReviewScopeEnum ReviewScope { get; set; }
        public int Recurrence { get; set; }
        public DateTime? NextReviewUTC { get; set; }
        public bool IsEnabled { get; set; }
        [TypeScriptIsNullable] public int? LastModifiedById { get; set; }
        public string LastModifiedBy { get; set; }
        public DateTime? LastModifiedOnUTC { get; set; }
        public ContentLevelDisplayEnum ContentLevel { get; set; }
        /// <summary>
        /// There is one reviewer role setting for each of four site kinds: classic, unified group,
        /// OneDrive and private channel.
        /// </summary>
        public ReviewerSharePointRoleTypeEnum ClassicSiteReviewers { get; set; }
        public ReviewerSharePointRoleTypeEnum UnifiedGroupSiteReviewers { get; set; }
        public ReviewerSharePointRoleTypeEnum OneDriveReviewers { get; set; }
        public ReviewerSharePointRoleTypeEnum PrivateChannelReviewers { get; set; }
    }
}

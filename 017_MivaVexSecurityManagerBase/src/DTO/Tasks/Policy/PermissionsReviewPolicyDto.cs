/*
 * Describes one permissions review policy: an optional database id, a name, scope, recurrence,
 * content level and enabled flag, and the SharePoint role type that reviews each of four site
 * kinds.
 */
using MivaVex.SecurityManager.Base.Enums.Filters;
using MivaVex.SecurityManager.Base.Enums.Tasks.Policies;
using MivaVex.SecurityManager.Base.Notifier.DTO;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Tasks.Policy
{
    [TypeScript]
    public class PermissionsReviewPolicyDto : BaseActionDTO
    {
        /// <summary>
        /// The database id is nullable, so a policy can be carried whether or not it has one.
        /// </summary>
        [TypeScriptIsNullable]
        public int? DatabaseId { get; set; }
        public string Name { get; set; }
        public ReviewScopeEnum ReviewScope { get; set; }
        public int Recurrence { get; set; }
        public ContentLevelDisplayEnum ContentLevel { get; set; }
        public bool IsEnabled { get; set; }
        /// <summary>
        /// The four reviewer settings share one enum type, with one setting per site kind.
        /// </summary>
        public ReviewerSharePointRoleTypeEnum ClassicSiteReviewers { get; set; }
        public ReviewerSharePointRoleTypeEnum UnifiedGroupSiteReviewers { get; set; }
        public ReviewerSharePointRoleTypeEnum OneDriveReviewers { get; set; }
        public ReviewerSharePointRoleTypeEnum PrivateChannelReviewers { get; set; }
    }
}

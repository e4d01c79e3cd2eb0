/*
 * Carries one site's row in a permissions review: the site's identity and type, task status and
 * completion, and the assigned reviewer's contact details, account state and role, plus the
 * applied policy name.
 */
using System;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Tasks;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Tasks
{
    public class PermissionsReviewDetailsEntry
    {
        public int PermissionsReviewId { get; set; }

        public int SiteId { get; set; }

        public string SiteName { get; set; }

        public SiteTypeEnum SiteType { get; set; }

        public string SiteUrl { get; set; }

        public TaskStatusEnum Status { get; set; }

        public int? CompletedByUserId { get; set; }

        public DateTime? DateCompleted { get; set; }

        public int? AssignedToUserId { get; set; }

        public string Comment { get; set; }

        public string AssignedToUserEmail { get; set; }

        public string AssignedToUserDisplayName { get; set; }

        /// <summary>
        /// AssignedToUserAccountEnabled may be null, while AssignedToUserIsDeleted always has a
        /// value; code that reads this row must handle both.
        /// </summary>
        public bool? AssignedToUserAccountEnabled { get; set; }

        public bool AssignedToUserIsDeleted { get; set; }

        public int? TaskId { get; set; }

        public UserReviewerRoleTypeEnum? AssignedToUserRoleType { get; set; }

        public string AppliedPolicyName { get; set; }
    }
}

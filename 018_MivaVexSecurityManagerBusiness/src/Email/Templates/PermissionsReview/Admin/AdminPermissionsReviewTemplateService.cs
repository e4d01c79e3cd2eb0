/*
 * Builds the data objects for the two admin permissions-review emails from task records. The
 * completed path loads per-site detail rows for the review's Id, groups them by SiteId, and
 * tallies incomplete, orphaned and completed sites by type. The reminder path loads sites and
 * reviewers for the tenant and request date, with roles from IPointRolesService, and tallies site
 * types and sites lacking a valid reviewer. Both paths count distinct owners and build their links
 * with EmailHelper.CreateLinkToPoint. Every member is static, so no state carries over between
 * calls.
 */
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Business.Email.Templates.PermissionsReview.Admin.Models;
using MivaVex.SecurityManager.Business.Tasks;
using MivaVex.SecurityManager.Business.Tasks.Targeting;
using System;
using System.Linq;
using System.Threading.Tasks;
using Model = MivaVex.SecurityManager.Base.RepositoryDataTypes;

namespace MivaVex.SecurityManager.Business.Email.Templates.PermissionsReview.Admin
{
    public class AdminPermissionsReviewTemplateService
    {
        public static async Task<AdminPermissionsReviewCompletedTemplateData> GenerateCompletedTemplateData(
            Model.PermissionsReviewDto permissionsReviewDto,
            ITaskService taskService)
        {
            var permissionsReviewDetails = await taskService.GetPermissionsReviewDetailsAsync(permissionsReviewDto.Id);
            var data = new AdminPermissionsReviewCompletedTemplateData
            {
                RequestDate = permissionsReviewDto.RequestDate.ToLocalTime(),
                LinkToPointPath = getLinkToPointPath(permissionsReviewDto),
            };

            // Each SiteId group counts as one site. The orphan test runs before the status check,
            // so an Active site can still be counted as orphaned.
            permissionsReviewDetails.GroupBy(pr => pr.SiteId).ForEach(p =>
            {
                // A site counts as orphaned only when every one of its rows points to a disabled
                // or deleted user. Two rows, one disabled and one deleted, add 1.
                data.OrphanedCount += p.All(x => x.AssignedToUserAccountEnabled == false || x.AssignedToUserIsDeleted) ? 1 : 0;
                // GroupBy never yields an empty group, so First cannot throw. The first row's
                // Status and SiteType stand for the whole site.
                var detail = p.First();
                // Active sites add only to IncompleteCount, and the return skips the type tallies.
                // Sites in statuses other than Active or Completed add to none of the type counts.
                if (detail.Status == Base.Enums.Tasks.TaskStatusEnum.Active)
                {
                    data.IncompleteCount += 1;
                    return;
                }

                data.SitesCount += detail.SiteType == Base.Enums.SiteTypeEnum.Site &&
                                   detail.Status == Base.Enums.Tasks.TaskStatusEnum.Completed
                    ? 1
                    : 0;
                data.TeamsCount += detail.SiteType.IsTeam() && detail.Status == Base.Enums.Tasks.TaskStatusEnum.Completed
                    ? 1
                    : 0;
                data.GroupsCount += detail.SiteType.IsGroup() && detail.Status == Base.Enums.Tasks.TaskStatusEnum.Completed
                    ? 1
                    : 0;
                data.OneDrivesCount += detail.SiteType == Base.Enums.SiteTypeEnum.OneDrive &&
                                       detail.Status == Base.Enums.Tasks.TaskStatusEnum.Completed
                    ? 1
                    : 0;
            });

            // Counts distinct AssignedToUserId values across all sites, among rows with a
            // non-empty email. One user assigned to three sites counts once.
            data.SiteOwnersCount = permissionsReviewDetails
                .Where(p => !string.IsNullOrEmpty(p.AssignedToUserEmail))
                .Select(x => x.AssignedToUserId).Distinct().Count();

            return data;
        }

        public static async Task<AdminPermissionsReviewReminderTemplateData> GenerateReminderTemplateData(
            Model.PermissionsReviewDto permissionsReviewDto,
            ITaskService taskService,
            IPointRolesService rolesService,
            ITaskSiteTargetService siteTargetService,
            Base.Interfaces.Repositories.ISitesRepository siteRepository)
        {
            var data = new AdminPermissionsReviewReminderTemplateData
            {
                RequestDate = permissionsReviewDto.RequestDate.ToLocalTime(),
                LinkToPointPath = getLinkToPointPermissionsReviewManageReviewers(permissionsReviewDto, true),
                LinkToPointSettingsPath = getLinkToPointSettingsPath(permissionsReviewDto),
            };
            // These roles go into the query that fetches reviewers. The review is identified by
            // tenant and request date here, not by its Id.
            var roles = rolesService.GetRolesWithAccessForPointCollaborators();
            var sitesAndReviewers = await taskService.GetPermissionsReviewSitesAndReviewers(permissionsReviewDto.TenantId, permissionsReviewDto.RequestDate, roles);

            sitesAndReviewers.GroupBy(x => x.SiteId).ForEach(p =>
            {
                // The group is never empty, so site is never null; its type decides which tally
                // grows.
                var site = p.FirstOrDefault();
                updateCountData(data, site.SiteType);
                // A site counts as orphaned when no row passes isValidReviewer. For example, a
                // site whose only rows have a null PrincipalId or a deleted reviewer adds 1.
                data.OrphanCount += p.All(x => !isValidReviewer(x)) ? 1 : 0;
            });

            // Counts distinct PrincipalId values among valid reviewers across all sites, so one
            // reviewer of many sites counts once.
            data.SiteOwnersCount = sitesAndReviewers.Where(isValidReviewer)
                .Select(x => x.PrincipalId).Distinct().Count();

            return data;
        }

        /// <summary>
        /// Adds 1 to each tally whose test matches the type. Site and OneDrive are exact matches,
        /// while teams and groups are tested through IsTeam and IsGroup.
        /// </summary>
        private static void updateCountData(AdminPermissionsReviewReminderTemplateData data, Base.Enums.SiteTypeEnum type)
        {
            data.SitesCount += type == Base.Enums.SiteTypeEnum.Site ? 1 : 0;
            data.TeamsCount += type.IsTeam() ? 1 : 0;
            data.GroupsCount += type.IsGroup() ? 1 : 0;
            data.OneDrivesCount += type == Base.Enums.SiteTypeEnum.OneDrive ? 1 : 0;
        }

        /// <summary>
        /// A reviewer must have a PrincipalId, must not be disabled as a reviewer, not deleted, and
        /// not have a disabled account. If the flags are nullable, a null IsDisabledAsReviewer
        /// fails, while a null IsDeleted or AccountEnabled passes.
        /// </summary>
        internal static bool isValidReviewer(Base.RepositoryDataTypes.Tasks.PermissionsReviewSitesAndReviewersEntry x) => x.PrincipalId != null && x.IsDisabledAsReviewer == false && x.IsDeleted != true && x.AccountEnabled != false;

        /// <summary>
        /// Points to the governance details page, with the segment "1" followed by the review Id.
        /// </summary>
        private static string getLinkToPointPath(Model.PermissionsReviewDto permissionsReviewDto)
        {
            return EmailHelper.CreateLinkToPoint(permissionsReviewDto.TenantGuid.ToString(), "governance/details", "1", $"{permissionsReviewDto.Id}");
        }

        private static string getLinkToPointSettingsPath(Model.PermissionsReviewDto permissionsReviewDto)
        {
            return EmailHelper.CreateLinkToPoint(permissionsReviewDto.TenantGuid.ToString(), "settings", "permissions-review");
        }
        
        private static string getLinkToPointPermissionsReviewManageReviewers(Model.PermissionsReviewDto permissionsReviewDto, bool showSitesWithNoActiveReviewersOnly)
        {
            // With the flag set, the query is appended to the Id segment; Id 42 yields
            // "42?view=noReviewers". The reminder path always passes true.
            var queryString = showSitesWithNoActiveReviewersOnly ? "?view=noReviewers" : "";
            return EmailHelper.CreateLinkToPoint(permissionsReviewDto.TenantGuid.ToString(), "settings", "permissions-review", "reviewers", $"{permissionsReviewDto.Id}{queryString}");
        }
    }
}

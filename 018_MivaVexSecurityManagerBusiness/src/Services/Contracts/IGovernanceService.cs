/*
 * Contract for governance reviews in a tenant. It lists permission reviews and the latest
 * scheduled one, and gives an overview. It creates manual permissions and inactive content
 * reviews, with a configuration check for each kind. It also sends manual reminders and adds or
 * removes site owners on active permissions reviews and inactive content site reviews.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.DTO.Tasks;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Interfaces;

namespace MivaVex.SecurityManager.Business.Services.Contracts
{
    public interface IGovernanceService
    {
        Task<List<GovernancePermissionsReviewDTO>> GetAllPermissionReviews(int tenantId);

        Task<GovernanceActiveScheduledPermissionsReviewDTO> GetLatestScheduledPermissionReview(int tenantId);

        /// <summary>
        /// This is the only synchronous member of the contract.
        /// </summary>
        GovernanceOverviewDTO GetGovernanceOverview(int tenantId);

        Task SendManualRemindersToSiteOwners(SiteOwnerManualReminderDTO siteOwnerManualReminder, IProgressNotifier progressNotifier);

        /// <summary>
        /// Only the permissions review variant takes role types, while the inactive content variant
        /// takes principal ids alone.
        /// </summary>
        Task AddSiteOwnersToActivePermissionsReview(int tenantId, int siteId, IEnumerable<int> principalIds, CollaboratorTypeEnum[] roleTypes);

        Task RemoveSiteOwnersFromActivePermissionsReview(int tenantId, int siteId, IEnumerable<int> principalIds);

        Task AddSiteOwnersToInactiveContentSiteReview(int tenantId, int siteId, IEnumerable<int> principalIds);

        Task RemoveSiteOwnersFromInactiveContentSiteReview(int tenantId, int siteId, IEnumerable<int> principalIds);

        /// <summary>
        /// Manual permissions review creation returns one int, while inactive content creation
        /// returns several and needs a date time provider.
        /// </summary>
        Task<int> CreateManualPermissionsReview(CreateManualPermissionsReviewDTO options);

        Task<PermissionsReviewConfigurationCheckDTO> CheckPermissionsReviewConfiguration(int tenantId);

        Task<IEnumerable<int>> CreateManualInactiveContentReviews(CreateManualInactiveContentReviewDTO options, IDateTimeProvider dateTimeProvider);

        Task<InactiveContentReviewConfigurationCheckDTO> CheckInactiveContentReviewConfiguration(int tenantId);
    }
}

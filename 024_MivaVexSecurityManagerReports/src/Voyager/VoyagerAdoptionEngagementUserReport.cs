using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Business.Services.Factories;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using MivaVex.SecurityManager.Reports.Voyager.ViewModel;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Reports.Voyager
{
    /// <summary>
    /// Adoption per user: one row for each licensed user the service returns usage for, with the
    /// user's department and rounded indexes.
    /// </summary>
    [ReportDescriptor(ReportTypeEnum.AdoptionEngagementUser, "Engagement - Users", "",
        ReportTags = new ReportTagEnum[] { ReportTagEnum.FeatureAdoption })]
    public class VoyagerAdoptionEngagementUserReport : AdoptionReportBase<AdoptionEngagementUserReportViewModel, IEnumerable<AdoptionEngagementUserReportViewModel>>
    {
        public VoyagerAdoptionEngagementUserReport(IVoyagerServiceClientFactory voyagerServiceClientFactory, ILicensesRepository licensesRepository, IPrincipalRepository principalRepository, ITenantRepository tenantRepository)
            : base(voyagerServiceClientFactory, licensesRepository, principalRepository, tenantRepository)
        {
            // Rows of this report are shown in a grid.
            ReportSettings.ControlType = ReportControlTypeEnum.Grid;
        }

        protected override async Task<IEnumerable<AdoptionEngagementUserReportViewModel>> loadDataInternal()
        {
            var data = await loadAdoptionData();

            // Both maps are read by indexer, so every key getKnownUsersUsage yields must be
            // present in the principal map and the department map.
            return getKnownUsersUsage(data)
                .Select(x =>
                {
                    var user = _principalInfosByUsername[x.Key];
                    // The display name is used where set, else the account name; rows are then
                    // sorted on that value.
                    return new AdoptionEngagementUserReportViewModel
                    {
                        DatabaseId = user.PrincipalID,
                        Name = user.DisplayName ?? user.Name,
                        Department = _departmentsByUsername[x.Key],
                        SharePointIndex = toIndex(x.Value.SharePointUsageIndex),
                        TeamsChatIndex = toIndex(x.Value.TeamsUsageIndex),
                        TeamsCallsIndex = toIndex(x.Value.TeamsCallsUsageIndex)
                    };
                })
                .OrderBy(x => x.Name)
                .ToList();
        }
    }
}

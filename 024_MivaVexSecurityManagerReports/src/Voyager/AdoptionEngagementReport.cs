/*
 * A department grid of adoption indexes. The base class loads usage for the licensed users the
 * current user may see in the selected departments. Users are then grouped by the department
 * recorded for them, and each of the three service indexes is averaged and rounded to an integer.
 * Rows are sorted by department name, and users without a department share the empty-named row,
 * which sorts first.
 */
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
    /// Adoption per department: each department's index for a service is the average of its
    /// users' indexes, rounded.
    /// </summary>
    [ReportDescriptor(ReportTypeEnum.AdoptionEngagement, "Engagement", "",
        ReportTags = new ReportTagEnum[] { ReportTagEnum.FeatureAdoption })]
    public class AdoptionEngagementReport : AdoptionReportBase<AdoptionEngagementDepartmentViewModel, IEnumerable<AdoptionEngagementDepartmentViewModel>>
    {
        public AdoptionEngagementReport(IVoyagerServiceClientFactory voyagerServiceClientFactory, ILicensesRepository licensesRepository, IPrincipalRepository principalRepository, ITenantRepository tenantRepository)
            : base(voyagerServiceClientFactory, licensesRepository, principalRepository, tenantRepository)
        {
            // A flat grid, one row per department.
            ReportSettings.ControlType = ReportControlTypeEnum.Grid;
        }

        protected override async Task<IEnumerable<AdoptionEngagementDepartmentViewModel>> loadDataInternal()
        {
            // Must run first, because it fills _departmentsByUsername, which the grouping below
            // indexes into.
            var data = await loadAdoptionData();

            // getKnownUsersUsage keeps only usernames present in _departmentsByUsername, so the
            // lookup in GroupBy cannot miss. For example, indexes 3, 4 and 4 average 3.67 and
            // become 4, while 2 and 3 average 2.5 and round away from zero to 3.
            return getKnownUsersUsage(data)
                .GroupBy(x => _departmentsByUsername[x.Key])
                .Select(x => new AdoptionEngagementDepartmentViewModel
                {
                    Name = x.Key,
                    SharePointIndex = toIndex(x.Average(y => y.Value.SharePointUsageIndex)),
                    TeamsChatIndex = toIndex(x.Average(y => y.Value.TeamsUsageIndex)),
                    TeamsCallsIndex = toIndex(x.Average(y => y.Value.TeamsCallsUsageIndex))
                })
                .OrderBy(x => x.Name)
                .ToList();
        }
    }
}

/*
 * Builds the "All Users" grid report for one tenant. It takes the tenant id from the current
 * filters and gets the current security context's subordinates for that tenant. It loads user
 * details from the principal repository, drops principals the system-principals service rejects,
 * and maps the rest into grid rows. The rows are ordered by display name then username and passed
 * to the report view service for filtering and sorting. Column definitions go through the same
 * service, so the shown columns follow the same filters and report type.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.GridViewModels.UserViewModels;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.Services.Factories;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Reports.ReportViews;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;

namespace MivaVex.SecurityManager.Reports.UserReports
{
    /// <summary>
    /// Registers the report under its report type with the name "All Users", an empty description
    /// and the teams-overview tag.
    /// </summary>
    [ReportDescriptor(ReportTypeEnum.AllUsers, "All Users", "", ReportTagEnum.TeamsOverview)]
    public class AllUsers : ReportBase<UserOverviewGridViewModel, IEnumerable<UserOverviewGridViewModel>>
    {
        private readonly IPrincipalRepository _principalRepository;
        private readonly IReportViewService _reportViewService;
        private readonly ISystemPrincipalsService _systemPrincipalsService;

        public AllUsers(
            ITenantRepository tenantRepository,
            IPrincipalRepository principalRepository,
            IReportViewService reportViewService,
            ISystemPrincipalsService systemPrincipalsService)
            : base(tenantRepository)
        {
            _principalRepository = principalRepository;
            _reportViewService = reportViewService;
            _systemPrincipalsService = systemPrincipalsService;
            // Set in the constructor so the report is rendered as a grid before any data is
            // loaded.
            ReportSettings.ControlType = ReportControlTypeEnum.Grid;
        }

        protected override async Task<IEnumerable<UserOverviewGridViewModel>> loadDataInternal()
        {
            // FirstOrDefault gives 0 when the tenants filter holds no value, and only the first
            // tenant is used when it holds several.
            int tenantDbId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter, false).FirstOrDefault();
            // The subordinates are passed, together with the tenant id and the cancellation token,
            // to the repository query.
            PointUserSubordinates userSubordinates = _securityContext.GetSubordinates(tenantDbId);
            var dbResult = await _principalRepository.GetAllUsersDetails(tenantDbId, userSubordinates, _cancellationToken, true);

            // The filters check the raw Name (the username) before mapping, so both conditions run
            // on repository data. IsDeleted maps to true or null and never to false: a deleted
            // user gets true, and an active one gets null rather than false. The query is
            // deferred, so none of this runs until the returned sequence is enumerated.
            var list = dbResult.Where(u => !_systemPrincipalsService.ShouldIgnorePrincipal(u.Name) && !_systemPrincipalsService.IsSharingLinksGroup(u.Name))
                               .Select(su => new UserOverviewGridViewModel()
                               {
                                   EntityType = EntityTypeEnum.User,
                                   Name = su.DisplayName,
                                   Email = su.Email,
                                   Username = su.Name,
                                   DatabaseId = su.PrincipalID,
                                   IsExternalUser = su.IsExternalUser,
                                   SignInEnabled = su.AccountEnabled,
                                   Department = su.Department,
                                   City = su.City,
                                   StateOrProvince = su.State,
                                   CountryOrRegion = su.Country,
                                   Licenses = su.Licenses,
                                   CreatedOn = su.CreatedOn,
                                   DeletedOn = su.DeletedOn,
                                   Roles = su.Roles,
                                   IsDeleted = su.IsDeleted ? true : (bool?)null,
                                   IsCloudUser = su.IsCloudUser,
                                   LastLoggedIn = su.LastLoggedIn,
                                   LastOneDriveSynced = su.LastOneDriveSynced,
                                   OneDriveSizeInMegaBytes = su.OneDriveSizeInMegaBytes,
                               })
                               .OrderBy(u => u.Name)
                               .ThenBy(u => u.Username);

            // Name and username ordering is applied first, so it serves as the base order that the
            // view service's filtering and sorting then works on.
            return _reportViewService.FilterAndSortData(list, _currentFilters, ReportType);
        }

        protected override List<ColumnDefinition> generateReportColumnDefinitions(System.Type dataType = null)
        {
            // Default column definitions are generated from the data type first, then adjusted by
            // the view service for the active filters and this report type.
            return _reportViewService.GetViewColumnDefinitions(base.generateReportColumnDefinitions(dataType), _currentFilters, ReportType);
        }
    }
}

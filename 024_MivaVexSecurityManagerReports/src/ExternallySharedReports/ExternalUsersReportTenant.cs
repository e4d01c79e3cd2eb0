/*
 * Builds the external-users grid report for one tenant. It reads the tenant from the current
 * filters and loads external users under the caller's site permissions. Each row is mapped to a
 * view model with actions and an audit entry, and the results are returned sorted by name.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Business.Exceptions.ReportGeneration;
using MivaVex.SecurityManager.Business.Models.GridViewModels.UserViewModels;
using MivaVex.SecurityManager.Business.Utilities;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Filters = MivaVex.SecurityManager.Business.Filters;

namespace MivaVex.SecurityManager.Reports.ExternallySharedReports
{
    [ReportDescriptor(ReportTypeEnum.ExternalUsers, "External Users", "$Resources:Business,Reports.ReportDescription.PermissionsReportsExternalUsers", new[] { ReportTagEnum.Permissions, ReportTagEnum.UserInventory }, AutoGenerateReportInWizard = true, IsReportGridGroupable = true)]
    public class ExternalUsersReportTenant : ReportBase<ExternalUsersViewModel, IEnumerable<ExternalUsersViewModel>>
    {
        private readonly IPrincipalRepository _principalRepository;
        private readonly IMapper _mapper;

        public ExternalUsersReportTenant(ITenantRepository tenantRepository, IPrincipalRepository principalRepository, IMapper mapper) : base(tenantRepository)
        {
            _principalRepository = principalRepository;
            _mapper = mapper;

            ReportSettings.ControlType = ReportControlTypeEnum.Grid;
        }

        protected override async Task<IEnumerable<ExternalUsersViewModel>> loadDataInternal()
        {
            // FirstOrDefault yields 0 when no tenant is selected, and that 0 is passed on
            // unchanged.
            var tenantId = _currentFilters.GetFilterValue<int>(Filters.BuiltinFilters.TenantsFilter).FirstOrDefault();
            var sitePermissions = _securityContext.GetSitePermissions(tenantId);

            var repositoryData = await _principalRepository.GetAllExternalUsers(tenantId, sitePermissions, _cancellationToken);

            // A null result counts as a generation failure, while an empty sequence just yields an
            // empty report.
            if (repositoryData == null)
            {
                throw new ReportGenerationException();
            }

            // ForAll maps rows on several threads, so results go into a ConcurrentBag rather than
            // a List.
            var inventory = new ConcurrentBag<ExternalUsersViewModel>();
            // Keeps every non-deleted user and also deleted users that still have a SiteID; only
            // deleted rows without a site are dropped.
            repositoryData.Where(x => x.IsDeleted == false || x.SiteID != null).AsParallel().ForAll(x =>
                inventory.Add(_mapper.Map<ExternalUsers, ExternalUsersViewModel>(x, opts =>
                    opts.AfterMap((src, dest) =>
                    {
                        // The actions depend only on whether the mapped row has a site, and the
                        // source SiteGuid is appended as text to the audit list.
                        dest.Actions = ActionsHelper.GetActions(dest.SiteID.HasValue, ReportType, null);
                        dest.AuditItem.Add(src.SiteGuid.ToString());
                    })))
            );
            // The bag's order depends on thread scheduling, so sorting by name fixes the output
            // order.
            return inventory.OrderBy(x => x.Name).ToList();
        }
    }
}

/*
 * Produces the User Collaboration Summary: the users with the most distinct collaborators, capped
 * at MaxUsersToShow. loadDataInternal reads the collaboration type filter, gets the per-user
 * collaborator map from the base class, and counts each user's set. It sorts by that count and
 * keeps the top entries before passing them to SetupUserDetails. That last call depends on
 * _tenantId, which the base class only sets during the grouped load, so it must come after it.
 */
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.Voyager;
using MivaVex.SecurityManager.Business.Services.Implementations;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using System;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using AutoMapper;
using MivaVex.SecurityManager.Base.Enums.Filters.FilterOptions;

namespace MivaVex.SecurityManager.Reports.Voyager
{
    [ReportDescriptor(
        ReportTypeEnum.UserCollaborationSummary,
        name: "User Collaboration Summary",
        reportDescription: "")]
    public class UserCollaborationSummaryReport : UserCollaborationReportBase<ViewModel.UserCollaborationSummaryViewModel, IEnumerable<ViewModel.UserCollaborationSummaryViewModel>>
    {
        private const int MaxUsersToShow = 10;
        private readonly Business.Services.Contracts.ITenantService _tenantService;
        private readonly Business.Services.Contracts.IPrincipalService _principalService;

        public UserCollaborationSummaryReport(
            Business.Services.Factories.IVoyagerServiceClientFactory voyagerServiceClientFactory,
            IVoyagerReportMultiplexingService multiplexor,
            SecurityManager.Base.Interfaces.Repositories.ITenantRepository tenantRepository,
            Business.Services.Contracts.ITenantService tenantService,
            Business.Services.Contracts.IPrincipalService principalService,
            SecurityManager.Base.Interfaces.Repositories.IPrincipalRepository principalRepository,
            IMapper mapper)
            : base(voyagerServiceClientFactory, multiplexor, tenantRepository, principalRepository, mapper)
        {
            _tenantService = tenantService;
            _principalService = principalService;
            ReportSettings.ControlType = ReportControlTypeEnum.Standard;
            registerFilter(BuiltinFilters.AnalyticsDateFilter);
        }

        protected override async Task<IEnumerable<ViewModel.UserCollaborationSummaryViewModel>> loadDataInternal()
        {
            // If no type is selected, FirstOrDefault yields the enum's default value, which is
            // then passed on as a non-null choice.
            UserCollaborationTypeFilterEnum collaborationType = _currentFilters.GetFilterValue<UserCollaborationTypeFilterEnum>(BuiltinFilters.AnalyticsUserCollaborationTypeFilter, false).FirstOrDefault();
            Dictionary<string, HashSet<CollaboratorStats>> collaboratorsByUser = await loadCollaborationDataGroupedByUser(collaborationType);
            // ActiveCollaborators counts distinct collaborators, not messages or calls, because
            // each set holds each collaborator at most once.
            var results = collaboratorsByUser.Select(pair => new ViewModel.UserCollaborationSummaryViewModel
            {
                ActiveCollaborators = pair.Value.Count,
                Username = pair.Key
            }).OrderByDescending(x => x.ActiveCollaborators).Take(MaxUsersToShow).ToList();
            await SetupUserDetails(_tenantService, _principalService, results, _tenantId);

            return results;
        }
    }
}

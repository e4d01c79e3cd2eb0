/*
 * Lists a tenant's orphaned users, restricted by the caller's site permissions, as grid rows with
 * actions attached. After mapping, users that share a Name but come from different DatabaseIds get
 * their RelativeUrl appended to the Name so they can be told apart. The result is sorted by
 * DisplayName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Cleanup;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.GridViewModels;
using MivaVex.SecurityManager.Business.Utilities;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;

namespace MivaVex.SecurityManager.Reports.Cleanup
{
    [ReportDescriptor(ReportTypeEnum.OrphanedUsers, "Orphaned Users", "$Resources:Business,Reports.ReportDescription.OrphanedUsers", new [] { ReportTagEnum.Users, ReportTagEnum.Security }, IsReportGridGroupable = true, AutoGenerateReportInWizard = true)]
    public class OrphanedUsersReport : ReportBase<OrphanedUsersGridViewModel, IEnumerable<OrphanedUsersGridViewModel>>
    {
        private readonly IReportRepository _reportRepository;
        private readonly IMapper _mapper;

        public OrphanedUsersReport(ITenantRepository tenantRepository, IReportRepository reportRepository, IMapper mapper) : base(tenantRepository)
        {
            _reportRepository = reportRepository;
            _mapper = mapper;
            ReportSettings.ControlType = ReportControlTypeEnum.Grid;
        }

        protected override async Task<IEnumerable<OrphanedUsersGridViewModel>> loadDataInternal()
        {
            var tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();
            var tenantSitePermissions = _securityContext.GetSitePermissions(tenantId);

            var orphanedUsersData = await _reportRepository.GetOrphanedUsers(tenantId, tenantSitePermissions, _cancellationToken);
            // AfterMap attaches actions to every mapped user; ToList fixes the list so the
            // renaming below edits the same objects that are returned.
            var orphanedUsers = _mapper.Map<IEnumerable<OrphanedUserData>, IEnumerable<OrphanedUsersGridViewModel>>(orphanedUsersData, opt => opt.AfterMap((src, dest) => dest.ForEach(user => user.Actions = ActionsHelper.GetActions(user, ReportType))))
                .ToList();

            // Buckets users by exact Name using the default case-sensitive string comparison;
            // users with a null Name are left out and never renamed.
            var duplicates = new Dictionary<string, List<OrphanedUsersGridViewModel>>();

            foreach (var user in orphanedUsers.Where(o => o.Name != null))
            {
                if (!duplicates.ContainsKey(user.Name))
                {
                    duplicates[user.Name] = new List<OrphanedUsersGridViewModel>();
                }
                duplicates[user.Name].Add(user);
            }

            foreach (var duplicate in duplicates)
            {
                // Renaming needs both more than one user and more than one DatabaseId: two "Alice"
                // rows with ids 1 and 2 become "Alice (/a)" and "Alice (/b)", while two "Alice"
                // rows both with id 1 stay as they are.
                if (duplicate.Value.Count > 1 && duplicate.Value.Select(x => x.DatabaseId).Distinct().Count() > 1)
                {
                    foreach (var dupe in duplicate.Value)
                    {
                        dupe.Name = $"{dupe.Name} ({dupe.RelativeUrl})";
                    }
                }
            }

            // Sorting uses DisplayName, not the possibly changed Name.
            return orphanedUsers.OrderBy(x => x.DisplayName);
        }
    }
}

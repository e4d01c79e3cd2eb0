using AutoMapper;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.GridViewModels;
using MivaVex.SecurityManager.Reports.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Reports.Base
{
    /// <summary>
    /// Base class for all "Permissions Review Task" detail reports - a single function to generate data.
    /// Permissions Review is implemented in this project using Tasks, so a Permission Review is represented by a Task.
    /// Permission Review tasks are defined at the Site level, so Sites are the data collection source.
    /// </summary>
    /// <typeparam name="T">Base type for the reports.</typeparam>
    public abstract class PermissionsReviewDetailsReportBase<T> : ReportBase<T, IEnumerable<T>>
        where T : PermissionsReviewTaskDetailsViewModel
    {
        /// <summary>
        /// This gets the data for all the Sites that are Permissions Review Tasks that have any impact from the supplied filters
        /// </summary>
        protected abstract Task<IEnumerable<MivaVex.SecurityManager.Base.RepositoryDataTypes.Tasks.PermissionsReviewDetailsEntry>> getData();

        /// <summary>
        /// Gets a list of the actions that a web front-end can build for a Site Review Task. Eg original report only has "View Details", but subsequent report(s) also have other actions.
        /// </summary>
        protected abstract List<string> getActions(T siteTask);

        protected readonly ITaskRepository _taskRepository;
        private readonly IPrincipalRepository _principalRepository;
        private readonly IMapper _mapper;

        /// <summary>
        /// Constructor for making sure we collect critical aspects
        /// </summary>
        protected PermissionsReviewDetailsReportBase(ITenantRepository tenantRepository
          , ITaskRepository taskRepository
          , IPrincipalRepository principalRepository
          , IMapper mapper) : base(tenantRepository)
        {
            _taskRepository = taskRepository;
            _principalRepository = principalRepository;
            _mapper = mapper;
            ReportSettings.ControlType = ReportControlTypeEnum.GridOrListReport;
        }

        protected override async Task<IEnumerable<T>> loadDataInternal()
        {
            // The result is enumerated several times below, so it is materialised once here.
            var data = (await getData()).ToList();

            /* If the list is empty, no records to display */
            if (data.Count == 0)
            {
                // Returning early also skips the principal lookup, so no repository call is made
                // for an empty report.
                return new List<T>();
            }

            /* Collect our impacted principals. */
            var tenants = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter);
            // Only the first selected tenant is used; with no tenant selected this is 0.
            var tenantId = tenants.FirstOrDefault();
            /* create up a hashset (distinct) of all the userids in the assigned users and completed by columns. */
            HashSet<int> allUserIds = new HashSet<int>(data.Where(x => x.AssignedToUserId.HasValue).Select(x => x.AssignedToUserId!.Value));
            allUserIds.AddRange(data.Where(x => x.CompletedByUserId.HasValue).Select(x => x.CompletedByUserId!.Value));

            var allPrincipalsList = await _principalRepository.GetAllPrincipals(tenantId, allUserIds.ToList(), _cancellationToken);
            // ToDictionary throws if the repository returns the same PrincipalID twice.
            var allPrincipals = allPrincipalsList.ToDictionary(x => x.PrincipalID);

            /* Group the data into a site info, then process all the Reviewers, to create the list of users */
            var displayDataBySiteGrouped = data.GroupBy(x => x.SiteId);
            var displayData = new List<T>();

            // Each site group becomes one row; site-level fields come from the group's first
            // entry.
            displayDataBySiteGrouped.ForEach(kvp => {
                var taskDetails = _mapper.Map<MivaVex.SecurityManager.Base.RepositoryDataTypes.Tasks.PermissionsReviewDetailsEntry, T>(kvp.First());
                var reviewers = kvp.Where(x => x.AssignedToUserId.HasValue).Select(x =>
                {
                    // The indexer throws KeyNotFoundException if an assigned user was not returned
                    // by the principal lookup.
                    var dest = _mapper.Map<MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal.PrincipalInfo, MivaVex.SecurityManager.Base.Model.PermissionsReviewerUserViewModel>(allPrincipals[x.AssignedToUserId!.Value], options =>
                    {
                        options.AfterMap((src, dest) =>
                        {
                            // A row without an explicit role type is treated as a plain
                            // permissions reviewer.
                            dest.RoleType = x.AssignedToUserRoleType ?? MivaVex.SecurityManager.Base.Enums.UserReviewerRoleTypeEnum.PermissionsReviewer;
                        });
                    });

                    return dest;
                }).ToList();

                taskDetails.Reviewers = reviewers;

                // Only the first entry's completer is read, so the completer is assumed to be the
                // same for every entry of a site.
                var completedByUserId = kvp.First().CompletedByUserId;
                // Unlike the reviewer lookup, a completer missing from the principal lookup yields
                // null instead of throwing.
                taskDetails.CompletedByUser = !completedByUserId.HasValue ? null : allPrincipals
                    .Where(x => x.Key == completedByUserId!.Value)
                    .Select(x =>
                    {
                        return _mapper.Map<MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal.PrincipalInfo, MivaVex.SecurityManager.Base.Model.PermissionsReviewerUserViewModel>(x.Value, options =>
                        {
                            options.AfterMap((src, dest) =>
                            {
                                // The completer keeps the role they held as a reviewer on this
                                // site, falling back to permissions reviewer when they were not an
                                // assigned reviewer.
                                dest.RoleType = reviewers.FirstOrDefault(u => u.DatabaseId == src.PrincipalID)?.RoleType ?? MivaVex.SecurityManager.Base.Enums.UserReviewerRoleTypeEnum.PermissionsReviewer;
                            });
                        });
                    })
                    .FirstOrDefault();

                // Actions are built after reviewers and completer are set so the derived class can
                // base them on those values.
                taskDetails.Actions = getActions(taskDetails);
                displayData.Add(taskDetails);
            });

            // Rows are ordered by site name, not by the order in which the repository returned
            // them.
            return displayData.OrderBy(taskDetails => taskDetails.SiteName);
        }
    }
}

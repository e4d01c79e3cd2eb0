/*
 * Loads governance entries for inactive content for one tenant and date range, looks up their
 * owners and completers, and turns them into one grid row per database and request date.
 * Subclasses supply three hooks: a predicate that picks which entries to keep, a method that adds
 * report-specific fields to each row, and a method that computes summary data over all rows once
 * they are built. Principal details are fetched once into _allPrincipalInfos before any hook runs,
 * so subclasses can look up owners and completers there. Rows are returned newest request first,
 * together with the summary.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Filters.DTOs;
using MivaVex.SecurityManager.Business.Models.GridViewModels.LifecycleManagement;
using MivaVex.SecurityManager.Business.Models.GridViewModels.UserViewModels;
using MivaVex.SecurityManager.Business.Utilities;
using MivaVex.SecurityManager.Business.Utilities.Extensions;
using MivaVex.SecurityManager.Reports.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Reports.LifecycleManagement.Governance
{
    /// <summary>
    /// T must derive from AwaitingResponseGridViewModel and have a parameterless constructor,
    /// because each row is created with new T() and its shared fields are set through that type.
    /// </summary>
    public abstract class GovernanceInactiveContentBase<T, TAdditional> : ReportBase<T, IEnumerable<T>, TAdditional>
        where T : AwaitingResponseGridViewModel, new()
    {
        private readonly ITaskRepository _taskRepository;
        private readonly IPrincipalRepository _principalRepository;
        protected readonly IMapper _mapper;

        /// <summary>
        /// Keyed by PrincipalID and rebuilt on each load; subclasses read it in addAdditionalProps,
        /// which runs only after it is filled.
        /// </summary>
        protected Dictionary<int, PrincipalInfo> _allPrincipalInfos;

        protected abstract void addAdditionalProps(T model, InactiveSiteContentGovernanceInfo firstValue);

        protected abstract bool getFilterPredicate(InactiveSiteContentGovernanceInfo info);
        protected abstract TAdditional getAdditionalData(IEnumerable<T> rows);

        protected GovernanceInactiveContentBase(ITenantRepository tenantRepository, ITaskRepository taskRepository,
            IPrincipalRepository principalRepository, IMapper mapper) : base(tenantRepository)
        {
            _taskRepository = taskRepository;
            _principalRepository = principalRepository;
            _mapper = mapper;

            // Registers the date filter whose From and To values bound the repository query during
            // loading.
            registerFilter(BuiltinFilters.InactiveContentDateFilter);
            ReportSettings.ControlType = ReportControlTypeEnum.List;
        }

        protected override async Task<(IEnumerable<T>, TAdditional)> loadDataAndAdditionalDataInternal()
        {
            // Uses only the first selected tenant; if none is selected, FirstOrDefault gives 0.
            int tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();
            DateFilterDTO dateFilter = _currentFilters.GetFilterValue<DateFilterDTO>(BuiltinFilters.InactiveContentDateFilter)?.First();
            DateTime from = dateFilter.From;
            DateTime to = dateFilter.To;

            IEnumerable<InactiveSiteContentGovernanceInfo> infos =
                await _taskRepository.GetInactiveContentGovernanceInfos(tenantId, from, to);

            // Collects owner ids and completer ids in one pass, and an entry with no CompletedBy
            // adds 0. For example, entries (owner 5, no completer) and (owner 5, completer 7) give
            // 5, 0, 5, 7, and Distinct reduces these to 5, 0, 7.
            var allOwnersIds = infos.SelectMany(r => new[] { r.OwnerId, r.CompletedBy.GetValueOrDefault() }).Distinct();
            List<PrincipalInfo> allPrincipals =
                await _principalRepository.GetAllPrincipals(tenantId, allOwnersIds.ToList(), _cancellationToken);
            _allPrincipalInfos = allPrincipals.ToDictionary(x => x.PrincipalID, x => x);

            // Filtering runs before grouping, so each group holds only entries the subclass keeps.
            // Entries that share DatabaseId and RequestDate form one row; two owner entries for
            // the same site and request become one row that lists both owners.
            var groupedResult = infos
                .Where(getFilterPredicate)
                .GroupBy(r => new { r.DatabaseId, r.RequestDate });
            var resultRows = new List<T>();

            foreach (var key in groupedResult)
            {
                // Site-level fields come from the first entry of the group; the other entries add
                // only owners and take part in the TaskId check.
                InactiveSiteContentGovernanceInfo firstValue = key.First();

                // Every row starts as Active with DaysSinceLastActivity set to N/A, and the steps
                // below may override both.
                T model = new T()
                    .With(x => x.DatabaseId = key.Key.DatabaseId)
                    .With(x => x.Name = firstValue.SiteName)
                    .With(x => x.DueDate = firstValue.DueDate)
                    .With(x => x.RequestDate = firstValue.RequestDate)
                    .With(x => x.AwaitingResponseStatus = AwaitingResponseStatusEnum.Active)
                    .With(x => x.StorageUsed = firstValue.StorageUsedMB)
                    .With(x => x.SiteType = firstValue.SiteType)
                    .With(x => x.DaysSinceLastActivity = "N/A")
                    .With(x => x.State = firstValue.State)
                    .With(x => x.GroupDatabaseId = firstValue.GroupDatabaseId);

                // A due date before today escalates the status to Overdue; comparing against
                // Today ignores the time of day.
                if (firstValue.DueDate < DateTime.Today)
                    model.AwaitingResponseStatus = AwaitingResponseStatusEnum.Overdue;

                // This check runs after the due date check, so a group with no TaskId on any entry
                // shows Orphaned even when overdue.
                if (!key.Any(g => g.TaskId.HasValue))
                    model.AwaitingResponseStatus = AwaitingResponseStatusEnum.Orphaned;

                // Takes the latest activity across the four services; if MaxOrNull returns null,
                // the N/A default stays.
                DateTime? lastActivity = DateTimeUtils.MaxOrNull(
                    firstValue.SharePointLastActivity,
                    firstValue.ExchangeLastActivity,
                    firstValue.YammerLastActivity,
                    firstValue.TeamsLastActivity);

                if (lastActivity.HasValue)
                    model.DaysSinceLastActivity = DateTimeUtils.GetDaysSinceDate(lastActivity).ToString();

                // Owners come from every entry in the group, skipping owner id 0 and repeated ids.
                // Each is looked up in _allPrincipalInfos, mapped to a user view model and sorted
                // by name.
                model.Owners = _mapper
                    .Map<IEnumerable<PrincipalInfo>, List<UserBasicViewModel>>(key.Where(g => g.OwnerId != 0).DistinctBy(g => g.OwnerId).Select(g => _allPrincipalInfos[g.OwnerId]))
                    .Select(x => x as BaseUserViewModel)
                    .OrderBy(x => x.Name)
                    .ToList();

                // The subclass hook runs last for each row, so it sees the final status and
                // owners.
                addAdditionalProps(model, firstValue);

                resultRows.Add(model);
            }
            // Summary data is computed over the rows in build order, before they are sorted.
            TAdditional retObj = getAdditionalData(resultRows);

            return (resultRows.OrderByDescending(r => r.RequestDate), retObj);
        }
    }
}

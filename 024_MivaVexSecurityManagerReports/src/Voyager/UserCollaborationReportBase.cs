/*
 * Loads user-to-user collaboration statistics for a report and regroups them per user.
 * loadCollaborationData reads the date, department and tenant filters, fills
 * _principalInfosByUsername with the users visible through the security context's subordinates,
 * and asks the multiplexing service for pair statistics. It then keeps only pairs whose two
 * usernames are both in that lookup. loadCollaborationDataGroupedByUser turns each kept pair into
 * two entries, one under each user, and derived reports build on that map. The load also records
 * whether anything survived, which setReportStateAfterLoad reports afterwards, so the state is
 * only meaningful once a load has run.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base.Enums.Filters.FilterOptions;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.Voyager;
using MivaVex.SecurityManager.Business.Services.Implementations;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Reports.Voyager
{
    public abstract class UserCollaborationReportBase<TViewModel, TReportData> : VoyagerReportBase<TViewModel, TReportData>
        where TViewModel : class
    {
        private readonly IVoyagerReportMultiplexingService _multiplexor;
        private readonly SecurityManager.Base.Interfaces.Repositories.IPrincipalRepository _principalRepository;
        /// <summary>
        /// Set from the tenants filter during loadCollaborationData, so subclasses may read it only
        /// after that call has completed.
        /// </summary>
        protected int _tenantId;
        /// <summary>
        /// Stays false until a load runs, so the report reads as Normal before any data is fetched.
        /// </summary>
        private bool _isEmpty;
        protected UserCollaborationReportBase(
            Business.Services.Factories.IVoyagerServiceClientFactory voyagerServiceClientFactory,
            IVoyagerReportMultiplexingService multiplexor,
            SecurityManager.Base.Interfaces.Repositories.ITenantRepository tenantRepository,
            SecurityManager.Base.Interfaces.Repositories.IPrincipalRepository principalRepository, IMapper mapper)
            : base(voyagerServiceClientFactory, tenantRepository)
        {
            _multiplexor = multiplexor;
            _principalRepository = principalRepository;
            // Every collaboration report gets the analytics date and department filters, which
            // loadCollaborationData reads back from _currentFilters.
            registerFilter(BuiltinFilters.AnalyticsDateFilter);
            registerFilter(BuiltinFilters.AnalyticsDepartmentFilter);
        }

        protected override ReportStateEnum setReportStateAfterLoad()
        {
            return _isEmpty ? ReportStateEnum.ReportEmpty : ReportStateEnum.Normal;
        }

        protected async Task<List<Point.Voyager.UserCollaborationStats>> loadCollaborationData()
        {
            Point.Voyager.IVoyagerServiceClient client = createVoyagerServiceClient();

            Business.Filters.DTOs.DateFilterDTO dateFilter = getAnalyticsDateFilterValue();
            SecurityManager.Base.Reports.FilterValue<string> departments = _currentFilters.GetFilterValue<string>(BuiltinFilters.AnalyticsDepartmentFilter, false);
            // Only the first selected tenant is used, and the same id also scopes the subordinate
            // lookup and the user query below.
            _tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter, false).First();
            PointUserSubordinates pointUserSubordinatesIds = _securityContext.GetSubordinates(_tenantId);
            foreach (SecurityManager.Base.RepositoryDataTypes.Principal.UserInfo user in await _principalRepository.GetAllUsersDetails(_tenantId, pointUserSubordinatesIds,
                _cancellationToken, true))
            {
                // Users without an Id are left out of the lookup, so any pair involving them is
                // dropped by the filter further down.
                if (user.Id.HasValue)
                    _principalInfosByUsername[user.Name] = user;
            }

            var resultMessage = await _multiplexor.GetUserCollaborationOverviewReport(client, new Point.Voyager.UserCollaborationReportParams
            {
                Departments = departments.IsAllSelected ? new HashSet<string>() : departments.ToHashSet(),
                StartDate = dateFilter.From,
                EndDate = dateFilter.To
            });

            // A pair survives only if both usernames were loaded above. For example, if alice and
            // bob are in the lookup but carol is not, (alice, bob) is kept and (alice, carol) is
            // removed.
            List<Point.Voyager.UserCollaborationStats> result = resultMessage.Result
                .Where(x => _principalInfosByUsername.ContainsKey(x.FirstUsername) && _principalInfosByUsername.ContainsKey(x.SecondUsername))
                .ToList();
            // The emptiness flag reflects the filtered list, not the raw service result.
            _isEmpty = !result.Any();

            return result;
        }

        /// <summary>
        /// A null collaborationType keeps every pair. Calls drops pairs with no calls, Messages
        /// drops pairs with no messages, and any other value keeps all pairs.
        /// </summary>
        protected async Task<Dictionary<string, HashSet<CollaboratorStats>>> loadCollaborationDataGroupedByUser(
            UserCollaborationTypeFilterEnum? collaborationType = null)
        {
            // Keys ignore case, so "Alice" and "alice" share one entry.
            Dictionary<string, HashSet<CollaboratorStats>> collaboratorsByUser = new(StringComparer.OrdinalIgnoreCase);
            var collaborationData = await loadCollaborationData();
            collaborationData.ForEach(x =>
            {
                if (collaborationType == UserCollaborationTypeFilterEnum.Calls && x.TotalCallsParticipatedIn == 0)
                    return;
                if (collaborationType == UserCollaborationTypeFilterEnum.Messages && x.TotalMessagesExchanged == 0)
                    return;

                if (!collaboratorsByUser.ContainsKey(x.FirstUsername))
                    collaboratorsByUser[x.FirstUsername] = new HashSet<CollaboratorStats>();
                if (!collaboratorsByUser.ContainsKey(x.SecondUsername))
                    collaboratorsByUser[x.SecondUsername] = new HashSet<CollaboratorStats>();

                // Each pair is recorded in both directions, so a pair (alice, bob) gives alice the
                // collaborator bob and bob the collaborator alice, each with the same message and
                // call totals.
                collaboratorsByUser[x.FirstUsername].Add(new CollaboratorStats(x.SecondUsername, x.TotalMessagesExchanged, x.TotalCallsParticipatedIn));
                collaboratorsByUser[x.SecondUsername].Add(new CollaboratorStats(x.FirstUsername, x.TotalMessagesExchanged, x.TotalCallsParticipatedIn));
            });
            return collaboratorsByUser;
        }

        /// <summary>
        /// Equality and hashing use only the collaborator's username, ignoring case. Inside a
        /// HashSet, a second row naming the same collaborator is therefore not added, and the stats
        /// from the first row are kept.
        /// </summary>
        protected class CollaboratorStats : IEquatable<CollaboratorStats>
        {
            public CollaboratorStats(string collaboratorUsername, int totalMessagesExchanged, int totalCallsParticipated)
            {
                CollaboratorUsername = collaboratorUsername;
                TotalMessagesExchanged = totalMessagesExchanged;
                TotalCallsParticipated = totalCallsParticipated;
            }

            public string CollaboratorUsername { get; }
            public int TotalMessagesExchanged { get; }
            public int TotalCallsParticipated { get; }

            public bool Equals(CollaboratorStats? other)
            {
                if (other is null) return false;
                if (ReferenceEquals(this, other)) return true;
                return string.Equals(CollaboratorUsername, other.CollaboratorUsername, StringComparison.OrdinalIgnoreCase);
            }

            public override bool Equals(object? obj)
            {
                if (obj is null) return false;
                if (ReferenceEquals(this, obj)) return true;
                if (obj.GetType() != GetType()) return false;
                return Equals((CollaboratorStats)obj);
            }

            /// <summary>
            /// Hashes with the same case-insensitive comparer as Equals, so names that differ only
            /// in case land in the same bucket and compare equal.
            /// </summary>
            public override int GetHashCode() =>
                CollaboratorUsername == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(CollaboratorUsername);
        }
    }
}

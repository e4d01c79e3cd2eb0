/*
 * Produces the Teams messages dashboard from per-user message counts. TeamsMessagesBaseReport
 * reads the analytics date range and tenant, then loads the principals visible to the current
 * user. It queries the Voyager client, restricted to those principals' names unless the user has
 * global read access, and enriches each returned row with principal details. It sorts rows by
 * total messages and passes them to mapVoyagerResults. TeamsDashboardMessagesReport's override
 * keeps the first five users and sums private and public messages.
 */
using MivaVex.Point.Voyager.Dtos;
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Interfaces.Voyager;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Filters.DTOs;
using MivaVex.SecurityManager.Business.Models.GridViewModels.GeneralInfoViewModels;
using MivaVex.SecurityManager.Business.Models.Voyager;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.Services.Factories;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Reports.Voyager
{
    [ReportDescriptor(ReportTypeEnum.Gd_TeamsChatDashboard, "Messages", "")]
    public class TeamsDashboardMessagesReport : TeamsMessagesBaseReport<
      TeamsDashboardMessagesViewModel, TeamsDashboardMessagesViewModel>
    {
        public TeamsDashboardMessagesReport(
          IVoyagerServiceClientFactory voyagerServiceClientFactory,
          IPrincipalService principalService,
          ITenantRepository tenantRepository) :
          base(voyagerServiceClientFactory, principalService, tenantRepository)
        {
            ReportSettings.ControlType = ReportControlTypeEnum.Chart_DoubleLine;
        }

        /// <summary>
        /// Input arrives sorted by MessagesTotal descending, so Take(5) yields the top five users.
        /// The totals cover every row, not just those five. Empty input gives an empty list and
        /// zero totals.
        /// </summary>
        protected override TeamsDashboardMessagesViewModel mapVoyagerResults(
          IEnumerable<TeamsUserMessageCountsViewModel> data)
        {
            return new TeamsDashboardMessagesViewModel
            {
                TopUsers = data.Take(5).ToList(),
                Totals = new TeamsUserMessageCountsViewModel
                {
                    PrivateMessages = data.Sum(x => x.PrivateMessages),
                    PublicMessages = data.Sum(x => x.PublicMessages)
                }
            };
        }
    }

    /// <summary>
    /// Shared loader for message-count reports. Subclasses only shape the sorted per-user rows
    /// through mapVoyagerResults.
    /// </summary>
    public abstract class TeamsMessagesBaseReport<TViewModel, TReportData> : VoyagerReportBase<TViewModel, TReportData>
        where TViewModel : class
    {
        protected IPrincipalService _principalService;

        protected TeamsMessagesBaseReport(
          IVoyagerServiceClientFactory voyagerServiceClientFactory,
          IPrincipalService principalService, ITenantRepository tenantRepository) : base(
            voyagerServiceClientFactory, tenantRepository)
        {
            _principalService = principalService;

            // Registering the analytics date filter lets loadDataInternal read its range through
            // getAnalyticsDateFilterValue.
            registerFilter(BuiltinFilters.AnalyticsDateFilter);
        }

        protected override async Task<TReportData> loadDataInternal()
        {
            var client = createVoyagerServiceClient();

            DateFilterDTO dateFilter                = getAnalyticsDateFilterValue();
            // Only the first tenant id is used. First throws if the filter yields no value.
            int           tenantId                  = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter, false).First();
            var           currentUserSubordinates   = _securityContext.GetSubordinates(tenantId);

            var principals = await _principalService.GetAllPrincipals(tenantId,
              currentUserSubordinates.DatabaseIdsWithPermissions.ToList());

            // Principals are keyed by Name. When names repeat, the first principal seen is kept
            // and later ones are ignored.
            var principalDetailsDictionary = new Dictionary<string, PrincipalInfo>();

            foreach (var principal in principals)
            {
                if (!principalDetailsDictionary.ContainsKey(principal.Name))
                {
                    principalDetailsDictionary.Add(principal.Name, principal);
                }
            }

            // With global read access, null is passed in place of a username list. Otherwise the
            // visible principals' names are passed.
            var filteredUsernames = currentUserSubordinates.HasGlobalReadAccess
              ? null
              : principalDetailsDictionary.Keys;

            var records = await client.GetTeamsMessagesDashboardReport(
              dateFilter.From, dateFilter.To, filteredUsernames);

            var result = records.Result.Select(x =>
            {
                // A row whose Username matches a principal gets that principal's display name, ids
                // and account flags. An unmatched row keeps only its username and counts.
                if (principalDetailsDictionary.TryGetValue(x.Username, out var value))
                {
                    return new TeamsUserMessageCountsViewModel()
                    {
                        Name = value.DisplayName,
                        Username = value.Name,
                        DatabaseId = value.PrincipalID,
                        Email = value.Email,
                        IsDeleted = value.IsDeleted,
                        IsExternalUser = value.ExternalUser,
                        PrincipalType = value.PrincipalType,
                        SignInEnabled = value.AccountEnabled,
                        PrivateMessages = x.PrivateMessages,
                        PublicMessages = x.PublicMessages
                    };
                }
                else
                {
                    return new TeamsUserMessageCountsViewModel
                    {
                        Username = x.Username,
                        PrivateMessages = x.PrivateMessages,
                        PublicMessages = x.PublicMessages
                    };
                }
            }).OrderByDescending(x => x.MessagesTotal);

            // The result is an unevaluated sorted query, so each enumeration in mapVoyagerResults
            // runs the projection and sort again.
            return mapVoyagerResults(result);
        }

        protected abstract TReportData mapVoyagerResults(IEnumerable<TeamsUserMessageCountsViewModel> data);
    }
}

/*
 * Grid report listing a team's active users with their message counts for the range chosen in the
 * analytics date filter. The request carries only the start, end and team id. Mapping resolves all
 * usernames in one call to the principal service, then builds one row per active user that the
 * lookup found. Display and account fields come from the principal record, and the message count
 * comes from the activity result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using AutoMapper;

using MivaVex.Point.Voyager;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Filters.DTOs;
using MivaVex.SecurityManager.Business.Models.Voyager;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.Services.Factories;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;

namespace MivaVex.SecurityManager.Reports.Voyager.SingleTeamActivity
{
    [ReportDescriptor(ReportTypeEnum.SingleTeamUserActivity, "Microsoft Team Activity - Users", "")]
    public class SingleTeamUserActivityReport : SingleTeamActivityReportBase<SingleTeamUserActivityViewModel, IEnumerable<SingleTeamUserActivityViewModel>>
    {
        public SingleTeamUserActivityReport(IVoyagerServiceClientFactory voyagerServiceClientFactory,
                                            ITenantRepository tenantRepository,
                                            ITenantService tenantService,
                                            IPrincipalService principalService,
                                            ISitesRepository sitesRepository,
                                            IUnifiedGroupsRepository groupsRepository,
                                            IMapper mapper) : base(voyagerServiceClientFactory, tenantRepository, tenantService, principalService, sitesRepository, groupsRepository, mapper)
        {
            ReportSettings.ControlType = ReportControlTypeEnum.Grid;
            // Registers the analytics date filter that createAnalyticsReportParams reads through
            // getAnalyticsDateFilterValue without a fixed period.
            registerFilter(BuiltinFilters.AnalyticsDateFilter);
        }

        protected override SingleTeamActivityReportParams createAnalyticsReportParams(Guid groupObjectId)
        {
            DateFilterDTO dateRange = getAnalyticsDateFilterValue();

            // No sub-range or most-active limits are set, so those parameters keep their defaults.
            return new SingleTeamActivityReportParams()
            {
                StartDate = dateRange.From,
                EndDate = dateRange.To,
                TeamId = groupObjectId.ToString()
            };
        }

        protected override async Task<IEnumerable<SingleTeamUserActivityViewModel>> mapReportData(SingleTeamActivityReportResult result)
        {
            List<SingleTeamUserActivityViewModel> results = new List<SingleTeamUserActivityViewModel>();

            // All usernames are sent in one batch, and the returned lookup is keyed by username.
            var userDetails = await _principalService.GetPrincipalsForUsernames(_tenantDbId, result.ActiveUsers.Select(x => x.Username).ToList());

            foreach (SingleTeamActivityActiveUser user in result.ActiveUsers)
            {
                // Users whose username has no match are left out, and rows keep the order of
                // ActiveUsers.
                if (userDetails.TryGetValue(user.Username, out var userInfo))
                {
                    // Only TotalMessages comes from the activity result; every other field comes
                    // from the principal record.
                    results.Add(new SingleTeamUserActivityViewModel
                    {
                        Name = userInfo.DisplayName,
                        Username = userInfo.Name,
                        DatabaseId = userInfo.PrincipalID,
                        Email = userInfo.Email,
                        IsDeleted = userInfo.IsDeleted,
                        IsExternalUser = userInfo.ExternalUser,
                        PrincipalType = userInfo.PrincipalType,
                        SignInEnabled = userInfo.AccountEnabled,
                        TotalMessages = user.TotalMessages
                    });
                }
            }

            // An empty ActiveUsers list yields an empty row list.
            return results;
        }
    }
}

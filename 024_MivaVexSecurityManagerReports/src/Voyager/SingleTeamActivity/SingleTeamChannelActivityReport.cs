/*
 * Produces the channel rows of the single-team activity report. The request covers the analytics
 * date range for the team's object id. Each active channel in the response is matched to stored
 * channel data, which adds its privacy setting and database id. Active channels with no stored
 * match are left out of the output.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MivaVex.Point.Voyager;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.UnifiedGroup;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.Voyager;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.Services.Factories;
using MivaVex.SecurityManager.Reports.Voyager;
using MivaVex.SecurityManager.Reports.Voyager.ViewModel;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using AutoMapper;

namespace MivaVex.SecurityManager.Reports.Voyager.SingleTeamActivity
{
    [ReportDescriptor(reportType: ReportTypeEnum.VoyagerSingleTeamActivityChannelReport, "Microsoft Team Activity - Channels")]
    public class SingleTeamChannelActivityReport : SingleTeamActivityReportBase<SingleTeamChannelActivityViewModel, IEnumerable<SingleTeamChannelActivityViewModel>>
    {
        public SingleTeamChannelActivityReport(
            IVoyagerServiceClientFactory voyagerServiceClientFactory,
            ITenantRepository tenantRepository,
            ITenantService tenantService,
            IPrincipalService principalService,
            ISitesRepository sitesRepository,
            IUnifiedGroupsRepository groupsRepository,
            IMapper mapper) : base(voyagerServiceClientFactory, tenantRepository, tenantService, principalService, sitesRepository, groupsRepository, mapper)
        {
            // Registers the analytics date filter in addition to the groups filter that the base
            // constructor registers; createAnalyticsReportParams reads its range.
            ReportSettings.ControlType = ReportControlTypeEnum.Separate;
            this.registerFilter(filterId: BuiltinFilters.AnalyticsDateFilter);
        }

        protected override SingleTeamActivityReportParams createAnalyticsReportParams(Guid groupObjectId)
        {
            // From and To become the request's StartDate and EndDate without change. TeamId is the
            // group's object id in Guid string form.
            var dateFilter = getAnalyticsDateFilterValue();

            var result = new SingleTeamActivityReportParams
            {
                StartDate = dateFilter.From,
                EndDate = dateFilter.To,
                TeamId = groupObjectId.ToString()
            };

            return result;
        }

        /// <summary>
        /// Rows are produced in the order the service lists active channels. Each lookup awaits in
        /// turn, and only the first lookup loads the channel dictionaries.
        /// </summary>
        protected override async Task<IEnumerable<SingleTeamChannelActivityViewModel>> mapReportData(SingleTeamActivityReportResult result)
        {
            var results = new List<SingleTeamChannelActivityViewModel>();

            foreach (var activeChannel in result.ActiveChannels)
            {
                TeamChannelData channelDetails = await getChannelDetails(activeChannel.ChannelId, activeChannel.DisplayName);

                // A null result means neither the channel id nor the display name matched stored
                // data, so the channel is silently skipped. The returned list can therefore be
                // shorter than ActiveChannels, or empty.
                if (channelDetails != null)
                {
                    results.Add(new SingleTeamChannelActivityViewModel
                    {
                        Name = activeChannel.DisplayName,
                        ChannelPrivacy = channelDetails.Privacy,
                        ActiveUsers = activeChannel.ActiveUsers,
                        TotalMessages = activeChannel.TotalMessages,
                        DatabaseId = channelDetails.ChannelDbId,
                        GroupDbId = _groupDbId,
                    });
                }
            }

            return results;
        }
    }
}

/*
 * Shows chat interactions between users as a network graph. The abstract base takes the inherited
 * collaboration statistics, keeps only pairs whose two usernames are both in the inherited
 * principal lookup, and builds one edge per pair. It drops edges whose count is zero. The concrete
 * report decides what the count is, here the total messages exchanged.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Business.Services;
using MivaVex.SecurityManager.Business.Services.Factories;
using MivaVex.SecurityManager.Business.Services.Implementations;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Models;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Business.Filters.DTOs;
using MivaVex.SecurityManager.Reports.Voyager.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MivaVex.Point.Voyager;
using MivaVex.Point.Voyager.Enums;
using MivaVex.SecurityManager.Business.Filters;

namespace MivaVex.SecurityManager.Reports.Voyager
{
    /// <summary>
    /// Tagged for both tenant and user, through the ReportTags array.
    /// </summary>
    [ReportDescriptor(ReportTypeEnum.UserChatCollaboration, "Conversation Interactions", "$Resources:Business,Reports.ReportDescription.ConversationInteractionsDetailsDescription", ReportTags = new[] { ReportTagEnum.Tenant, ReportTagEnum.User })]
    public class UserChatCollaborationReport : UserCollaborationNetworkGraphReportBase
    {
        public UserChatCollaborationReport(IVoyagerServiceClientFactory voyagerServiceClientFactory, IVoyagerReportMultiplexingService voyagerReportMultiplexingService, ITenantRepository tenantRepository, IPrincipalRepository principalRepository, IMapper mapper)
            : base(voyagerServiceClientFactory, voyagerReportMultiplexingService, tenantRepository, principalRepository, mapper)
        {
        }

        // Edge weight for this report, so pairs that exchanged no messages drop out of the graph.
        protected override int getCollaborationCount(UserCollaborationStats stats)
        {
            return stats.TotalMessagesExchanged;
        }
    }

    /// <summary>
    /// Leaves the choice of count to subclasses. Loading, filtering and mapping are shared.
    /// </summary>
    public abstract class UserCollaborationNetworkGraphReportBase : UserCollaborationReportBase<UserCollaborationViewModel, IEnumerable<UserCollaborationViewModel>>
    {
        public UserCollaborationNetworkGraphReportBase(IVoyagerServiceClientFactory voyagerServiceClientFactory, IVoyagerReportMultiplexingService multiplexor, ITenantRepository tenantRepository, IPrincipalRepository principalRepository, IMapper mapper)
            : base(voyagerServiceClientFactory, multiplexor, tenantRepository, principalRepository, mapper)
        {
            // Every subclass is drawn as a network graph and filtered by the analytics date range.
            ReportSettings.ControlType = ReportControlTypeEnum.NetworkGraph;
            registerFilter(BuiltinFilters.AnalyticsDateFilter);
        }

        protected override async Task<IEnumerable<UserCollaborationViewModel>> loadDataInternal()
        {
            // The Where/Select chain is deferred, so the lookups and getCollaborationCount run
            // only when the result is enumerated. Filtering on both usernames first keeps the
            // indexer lookups in Select from throwing KeyNotFoundException. Example: a pair with 5
            // messages whose second user is unknown is dropped, and a known pair with 0 messages
            // is dropped by the last filter.
            return (await loadCollaborationData())
                .Where(x => _principalInfosByUsername.ContainsKey(x.FirstUsername) && _principalInfosByUsername.ContainsKey(x.SecondUsername))
                .Select(x => new UserCollaborationViewModel()
                {
                    FirstUserId = x.FirstUserId,
                    FirstUserDisplayName = _principalInfosByUsername[x.FirstUsername].DisplayName,
                    SecondUserId = x.SecondUserId,
                    SecondUserDisplayName = _principalInfosByUsername[x.SecondUsername].DisplayName,
                    CollaborationCount = getCollaborationCount(x)
                })
                .Where(x => x.CollaborationCount > 0);
        }

        /// <summary>
        /// Must return the weight for one user pair. Only values above 0 produce an edge.
        /// </summary>
        protected abstract int getCollaborationCount(UserCollaborationStats stats);
    }

}

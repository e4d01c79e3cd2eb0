using AutoMapper;
using MivaVex.SecurityManager.Base.Enums.Filters.FilterOptions;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Business.Services.Factories;
using MivaVex.SecurityManager.Business.Services.Implementations;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using MivaVex.SecurityManager.Reports.Voyager.ViewModel;
using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Reports.Voyager
{
    /// <summary>
    /// Lists each user who collaborated with at least one colleague in the selected dates and
    /// departments, with the colleagues as children. A user's counts are the sums over their
    /// colleagues; the counts of a kind the report does not cover are left empty.
    /// </summary>
    [ReportDescriptor(ReportTypeEnum.ActiveCollaborators, "Active Collaborators", "",
        ReportTags = new ReportTagEnum[] { ReportTagEnum.TeamsCollaboration })]
    public class ActiveCollaboratorsReport : UserCollaborationReportBase<ActiveCollaboratorTreeViewModel, IEnumerable<ActiveCollaboratorTreeViewModel>>
    {
        public ActiveCollaboratorsReport(
            IVoyagerServiceClientFactory voyagerServiceClientFactory,
            IVoyagerReportMultiplexingService voyagerReportMultiplexingService,
            ITenantRepository tenantRepository,
            IPrincipalRepository principalRepository,
            IMapper mapper)
            : base(voyagerServiceClientFactory, voyagerReportMultiplexingService, tenantRepository, principalRepository, mapper)
        {
            ReportSettings.ControlType = ReportControlTypeEnum.TreeList;
        }

        /// <summary>
        /// The kind of collaboration counted; null counts calls and messages both.
        /// </summary>
        protected virtual UserCollaborationTypeFilterEnum? CollaborationType => null;

        protected override async Task<IEnumerable<ActiveCollaboratorTreeViewModel>> loadDataInternal()
        {
            Dictionary<string, HashSet<CollaboratorStats>> collaboratorsByUser = await loadCollaborationDataGroupedByUser(CollaborationType);

            return collaboratorsByUser
                .Select(pair =>
                {
                    var row = createRow(pair.Key, pair.Value.Sum(x => x.TotalCallsParticipated), pair.Value.Sum(x => x.TotalMessagesExchanged));
                    row.Children = pair.Value
                        .Select(x => createRow(x.CollaboratorUsername, x.TotalCallsParticipated, x.TotalMessagesExchanged))
                        .OrderBy(x => x.Name)
                        .Cast<TreeListData>()
                        .ToList();
                    return row;
                })
                .OrderBy(x => x.Name)
                .ToList();
        }

        private ActiveCollaboratorTreeViewModel createRow(string username, int calls, int chatMessages)
        {
            // Both users of every pair are known users, so the lookup always finds the username.
            UserInfo user = _principalInfosByUsername[username];

            return new ActiveCollaboratorTreeViewModel
            {
                DatabaseId = user.PrincipalID,
                Name = user.DisplayName ?? user.Name,
                Username = user.Name,
                Email = user.Email,
                IsExternalUser = user.IsExternalUser,
                SignInEnabled = user.AccountEnabled,
                IsDeleted = user.IsDeleted,
                Department = user.Department,
                LastLoggedIn = user.LastLoggedIn,
                Calls = CollaborationType == UserCollaborationTypeFilterEnum.Messages ? (int?)null : calls,
                ChatMessages = CollaborationType == UserCollaborationTypeFilterEnum.Calls ? (int?)null : chatMessages
            };
        }
    }
}

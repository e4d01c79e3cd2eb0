/*
 * Builds a single-row details report about one Teams channel, chosen by the tenant and channel
 * filters. loadDataInternal fetches the channel and branches on its privacy. A private or standard
 * loader maps the channel into its view model and resolves a folder database id, and then the
 * creator fields are filled from audit data. The private branch sets a flag that
 * generateReportColumnDefinitions reads to pick its column set, so the private layout applies only
 * when columns are generated after data has loaded. For a standard channel whose files folder is
 * not yet known, the folder is looked up through Graph and saved back.
 */
using MivaVex.SecurityManager.Base.Enums.Audit;
using MivaVex.SecurityManager.Business.Models.GridViewModels;
using AutoMapper;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Base.DTO.Audit;
using MivaVex.SecurityManager.Base.Enums.SPO;
using MivaVex.SecurityManager.Base.Enums.Filters;
using MivaVex.SecurityManager.Business.Audit;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using System;
using MivaVex.SecurityManager.SPO.Authentication;
using MivaVex.SecurityManager.SPO.Graph.GraphLoaders;

namespace MivaVex.SecurityManager.Reports.GroupsAndTeamsReports
{
    [ReportDescriptor(ReportTypeEnum.ChannelGeneralInfo, "Channel General Info")]
    public class ChannelGeneralInfoReport : ReportBase<BaseChannelGeneralInfoViewModel, IEnumerable<BaseChannelGeneralInfoViewModel>>
    {
        private readonly ISitesRepository _sitesRepository;
        private readonly ISharePointObjectsRepository _sharePointObjectsRepository;
        private readonly IUnifiedGroupsRepository _unifiedGroupsRepository;
        private readonly IMapper _mapper;
        /// <summary>
        /// Set to true only in loadDataInternal and never set back to false, so once a private
        /// channel has loaded, this instance keeps producing private columns.
        /// </summary>
        private bool _isPrivateChannel = false;
        private readonly IAuditService _auditService;

        public ChannelGeneralInfoReport(ITenantRepository tenantRepository, ISitesRepository sitesRepository, ISharePointObjectsRepository sharePointObjectsRepository,
            IUnifiedGroupsRepository unifiedGroupsRepository, IMapper mapper, IAuditService auditService) : base(tenantRepository)
        {
            _mapper = mapper;
            _auditService = auditService;
            _unifiedGroupsRepository = unifiedGroupsRepository;
            _sitesRepository = sitesRepository;
            _sharePointObjectsRepository = sharePointObjectsRepository;
            // The details layout suits the one-item list that loadDataInternal returns.
            ReportSettings.ControlType = ReportControlTypeEnum.DetailsView;
        }

        protected override async Task<IEnumerable<BaseChannelGeneralInfoViewModel>> loadDataInternal()
        {
            // FirstOrDefault gives 0 when the filter holds no value, and that 0 is then passed on
            // as the tenant id.
            int tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();
            int channelDbId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TeamChannelFilter).FirstOrDefault();
            var channel = await _unifiedGroupsRepository.GetTeamChannelDataAsync(channelDbId, _cancellationToken);

            BaseChannelGeneralInfoViewModel data;

            // The privacy value decides both the view model subtype and, through the flag, which
            // column definitions are produced later.
            if (channel.Privacy == ChannelPrivacyEnum.Private)
            {
                _isPrivateChannel = true;
                data = await loadPrivateChannelInfo(channel);
            }
            else
            {
                data = await loadStandardChannelInfo(channel);
            }
            // Runs after the model is built because it writes creator fields onto it. Its failures
            // are logged inside it, so the report still returns data without them.
            await setAuditData(channel, tenantId, data);

            var viewModel = new List<BaseChannelGeneralInfoViewModel>() { data };

            return viewModel;
        }

        protected override List<SecurityManager.Base.Reports.ColumnDefinition> generateReportColumnDefinitions(Type dataType = null)
        {
            // The dataType argument is ignored. The concrete subtype comes from the flag set
            // during loading.
            if (_isPrivateChannel)
                return base.generateReportColumnDefinitions(typeof(PrivateChannelGeneralInfoViewModel));

            return base.generateReportColumnDefinitions(typeof(StandardChannelGeneralInfoViewModel));
        }

        private async Task<PrivateChannelGeneralInfoViewModel> loadPrivateChannelInfo(SecurityManager.Base.RepositoryDataTypes.UnifiedGroup.TeamChannelData channelData)
        {
            int tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();
            var privateChannelModel = _mapper.Map<SecurityManager.Base.RepositoryDataTypes.UnifiedGroup.TeamChannelData, PrivateChannelGeneralInfoViewModel>(channelData);

            // The site name and folder id are only filled when the mapped model names a connected
            // site. Otherwise they keep whatever the mapper set.
            if (privateChannelModel.ConnectedSiteId is not null)
            {
                var connectedSite = await _sitesRepository.GetConnectedSiteCollectionByDbId(privateChannelModel.ConnectedSiteId.Value, _cancellationToken);
                // A missing site leaves the name null and skips the folder lookup below.
                privateChannelModel.ConnectedSiteName = connectedSite?.SiteName;

                if (connectedSite?.SharePointObjectID.HasValue is true)
                {
                    // Loads folders only, two levels down, from the connected site's SharePoint
                    // object.
                    var siteStructure = await _sharePointObjectsRepository.GetStructureAsync(tenantId, new List<int> { connectedSite.SharePointObjectID!.Value },
                        ContentLevelDisplayEnum.FoldersOnly, _cancellationToken, levels: 2);
                    // Picks the earliest-created list; for example, of two lists created on
                    // different days, the older one wins. If there is no list, the site object's
                    // own id is used instead.
                    var folder = siteStructure.Where(cc => cc.SharePointObjectTypeID == SharePointObjectTypeEnum.List).OrderBy(cc => cc.CreatedOn).FirstOrDefault();

                    privateChannelModel.FolderDbId = folder is not null ? folder.ID : connectedSite.SharePointObjectID;
                }
            }

            return privateChannelModel;
        }

        private async Task<StandardChannelGeneralInfoViewModel> loadStandardChannelInfo(SecurityManager.Base.RepositoryDataTypes.UnifiedGroup.TeamChannelData channelData)
        {
            int tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();

            var standardChannelModel = _mapper.Map<SecurityManager.Base.RepositoryDataTypes.UnifiedGroup.TeamChannelData, StandardChannelGeneralInfoViewModel>(channelData);
            // May call Graph and write to the repository when the channel's folder guid is not yet
            // stored.
            standardChannelModel.FolderDbId = await getStandardTeamFolderDbId(channelData, tenantId);

            return standardChannelModel;
        }

        private async Task<int?> getStandardTeamFolderDbId(SecurityManager.Base.RepositoryDataTypes.UnifiedGroup.TeamChannelData channel, int tenantId)
        {
            Guid sharePointGuid;

            // A stored folder guid skips the Graph lookup entirely.
            if (channel.FolderSpId is not null)
                sharePointGuid = channel.FolderSpId.Value;
            else
            {
                var team = await _unifiedGroupsRepository.GetUnifiedGroupByIdAsync(channel.GroupDbId, _cancellationToken);
                var tenantGuid = await _tenantRepository.GetTenantGuid(tenantId);
                // Uses an app-only context for the tenant guid to ask Graph for the files folder
                // of this channel within its team.
                var folderSpId = await GraphLoaderFactory.GetGraphLoader<IGroupGraphLoader>(
                    PointAuthenticationManager.Instance.CreateBackEndAppOnlyAuthenticationContext(tenantGuid),
                    false).GetChannelFilesFolder(channel.ChannelObjectId, team.GroupObjectID);

                // Returns -1 without saving anything when Graph gives no folder id. This is a
                // different result from the null the database lookup can return.
                if (string.IsNullOrEmpty(folderSpId))
                    return -1;

                // The Guid constructor throws on a string that is not in GUID form. Nothing here
                // catches that, so it leaves loadDataInternal.
                sharePointGuid = new Guid(folderSpId);

                // Stores the resolved guid against the channel's database id.
                await _unifiedGroupsRepository.SaveChannelFolder(channel.ChannelDbId, sharePointGuid);
            }

            // Translates the SharePoint guid into the repository's database id for the folder.
            var dbId = await _sharePointObjectsRepository.GetSharePointObjectDbId(tenantId, sharePointGuid, _cancellationToken);

            return dbId;
        }

        private async Task setAuditData(SecurityManager.Base.RepositoryDataTypes.UnifiedGroup.TeamChannelData channel, int tenantId, BaseChannelGeneralInfoViewModel viewModel)
        {
            try
            {
                Guid tenantGuid = await _tenantRepository.GetTenantGuid(tenantId);

                AuditInfoEnum auditInfoType;
                List<string> auditItemList;

                // Private channels are audited by their connected site guid and standard channels
                // by their channel object id. Either falls back to an empty string when missing.
                if (channel.Privacy == ChannelPrivacyEnum.Private)
                {
                    auditInfoType = AuditInfoEnum.SharePointSiteItems;
                    auditItemList = new List<string> { channel.ConnectedSiteGuid is not null ? channel.ConnectedSiteGuid.ToString() : "" };
                }
                else
                {
                    auditInfoType = AuditInfoEnum.ChannelItems;
                    auditItemList = new List<string> { channel?.ChannelObjectId ?? "" };
                }
                var request = new AuditInfoDTO()
                {
                    TenantId = tenantId,
                    TenantGuid = tenantGuid,
                    AuditInfoType = auditInfoType,
                    AuditItem = auditItemList
                };

                // The returned log supplies the actor id, actor name and creation date copied onto
                // the model.
                var auditLog = await _auditService.GetSelectedRowAuditInfo(request, _cancellationToken);

                viewModel.CreatedById = auditLog.ActorDatabaseId;
                viewModel.CreatedBy = auditLog.Actor;
                viewModel.CreatedOn = auditLog.CreationDate;
            }
            catch (Exception e)
            {
                // Any failure, such as a missing tenant guid or a null audit log, is only logged,
                // which leaves the creator fields as the mapper set them.
                LogManager.WriteException(e);
            }
        }
    }
}

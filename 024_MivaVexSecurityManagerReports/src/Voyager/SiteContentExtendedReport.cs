/*
 * Builds a tree of the children of one selected SharePoint object, with monthly content activity
 * figures. It resolves the object from the SharePoint objects filter and looks up its connected
 * site collection. It then maps each child node into a tree row that carries the site type and the
 * allowed actions. Next it asks the Voyager service for content activity, choosing the query by
 * the object's type. Each activity record is copied onto the child row with the same GUID, and the
 * rows become the children of a root model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using MivaVex.SecurityManager.Base.BaseModels.BaseDashboardModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Filters.DTOs;
using MivaVex.SecurityManager.Business.Models.TreeViewModels;
using MivaVex.SecurityManager.Business.Services.Factories;
using MivaVex.SecurityManager.Business.Utilities;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using MivaVex.Point.Voyager;
using MivaVex.Point.Voyager.Dtos;
using MivaVex.Point.Voyager.Enums;
using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;

namespace MivaVex.SecurityManager.Reports.Voyager
{
    [ReportDescriptor(ReportTypeEnum.ContentExtended, "Content")]
    public class SiteContentExtendedReport : VoyagerReportBase<SiteContentExtendedTreeViewModel, SiteContentExtendedTreeViewModel>
    {
        private readonly ISharePointObjectsRepository _sharePointObjectsRepository;
        private readonly ISitesRepository _sitesRepository;
        private readonly IMapper _mapper;

        public SiteContentExtendedReport(
            IVoyagerServiceClientFactory voyagerServiceClientFactory, 
            ITenantRepository tenantRepository, 
            IMapper mapper, 
            ISharePointObjectsRepository sharePointObjectsRepository, 
            ISitesRepository sitesRepository)
            : base(voyagerServiceClientFactory, tenantRepository)
        {
            _sitesRepository = sitesRepository;
            _mapper = mapper;
            _sharePointObjectsRepository = sharePointObjectsRepository;
            // Set in the constructor, so every instance of this report is rendered as a tree
            // control.
            ReportSettings.ControlType = ReportControlTypeEnum.Tree;
        }

        protected override async Task<SiteContentExtendedTreeViewModel> loadDataInternal()
        {
            // FirstOrDefault yields 0 when no object is selected; only the first selected object
            // is used.
            var spObjId = _currentFilters.GetFilterValue<int>(BuiltinFilters.SharePointObjectsFilter).FirstOrDefault();

            var objId = _currentFilters.GetFilterValue<int>(BuiltinFilters.SharePointObjectsFilter).FirstOrDefault();


            var objects = await _sharePointObjectsRepository.GetSharePointObjectByIdAsync(new[] { objId }, _cancellationToken);
            var spObj = objects.FirstOrDefault();

            // If the object is not found, no site lookup is made, and the site type below falls
            // back to Primary.
            var site = spObj != null ? await _sitesRepository.GetConnectedSiteCollectionByDbId(spObj.SiteId, _cancellationToken) : null;
            var siteType = site?.SiteType ?? SiteTypeEnum.Primary;

            // Each child node is mapped into a tree row carrying the parent's site type and the
            // actions allowed for this report.
            var childObjs = _sharePointObjectsRepository.GetSpObjectChildrenForAnalytics<SiteContentExtendedTreeViewModel>(spObjId, spoNode =>
            {
                // AfterMap runs after the member mapping, so SiteType replaces any mapped value,
                // and GetActions sees a fully mapped row.
                var result = _mapper.Map<SharePointObjectNode, SiteContentExtendedTreeViewModel>(spoNode, opt => opt.AfterMap((src, dest) =>
                {
                    dest.SiteType = siteType;
                    dest.Actions = ActionsHelper.GetActions(dest, ReportType);
                }));

                return result;
            }, _cancellationToken);

            var objectGuid = spObj?.SPGuid.ToString();

            var client = createVoyagerServiceClient();

            // Monthly is passed as the period to the date filter helper; its From and To bound
            // every Voyager query below.
            var dateFilter = getAnalyticsDateFilterValue(DatePeriodEnum.Monthly);

            VoyagerReport<IEnumerable<SharePointSiteContentActivity>> result = null;
            // Type 2 queries by the GUIDs of all child rows, type 3 by the object's GUID as a
            // list, and type 6 as a document library. Any other type throws, and so does a null
            // type when the object was not found.
            switch (spObj?.SPObjectTypeID)
            {
                case 2:
                    var siteIds = childObjs.Select(x => x.SPGuid.ToString());
                    result = await client.GetSharePointContentActivityReport(dateFilter.From, dateFilter.To, site?.Guid.ToString(), siteIds);
                    break;
                case 3:
                    var objType = ObjectTypeEnum.List;
                    result = await client.GetSharePointContentActivityReport(dateFilter.From, dateFilter.To, site?.Guid.ToString(), objType, objectGuid);
                    break;
                case 6:
                    objType = ObjectTypeEnum.DocumentLibrary;
                    result = await client.GetSharePointContentActivityReport(dateFilter.From, dateFilter.To, site?.Guid.ToString(), objType, objectGuid);
                    break;
                default: 
                    throw new ArgumentOutOfRangeException();
            }

            // Activity records are keyed by ObjectId with default case-sensitive string matching;
            // two records with the same ObjectId make ToDictionary throw.
            var contentActivityMap = result.Result.ToDictionary(x => x.ObjectId, x => x);

            //map to child objects
            foreach (var childObj in childObjs)
            {
                // Guid.ToString() gives the lowercase hyphenated form, so a match needs ObjectId
                // in exactly that form.
                var id = childObj.SPGuid.ToString();
                if (!contentActivityMap.ContainsKey(id))
                {
                    // Children with no activity record keep only the values mapped from their
                    // repository node.
                    continue;
                }

                var sharePointSiteContentActivity = contentActivityMap[id];
                // This maps into the existing row object, overwriting its activity fields in place
                // rather than creating a new row.
                _mapper.Map(sharePointSiteContentActivity, childObj);
            }

            // The root model carries only the children, cast to the base tree row type.
            var model = new SiteContentExtendedTreeViewModel
            {
                Children = childObjs.Cast<TreeListData>().ToList()
            };

            return model;
        }
    }
}

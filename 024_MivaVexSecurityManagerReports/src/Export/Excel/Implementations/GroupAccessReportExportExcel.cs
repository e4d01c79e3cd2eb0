/*
 * Builds group access export rows from the base export's entry stream, keeping only SharePoint
 * object entries that hold permissions themselves. Each row is mapped through AutoMapper and then
 * given the principal's name, the group type when the principal is a group view, and a site type
 * looked up by site collection. Site types are learned from level-1 entries while streaming, so
 * the lookup depends on the order of the base stream.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Business.Models.TreeViewModels;
using MivaVex.SecurityManager.Business.Models.TreeViewModels.UserAccessTreeViewModels;
using MivaVex.SecurityManager.Reports.Export.Utils;
using System.Collections.Generic;
using System.Linq;
using AccessReportSharePointObject = MivaVex.SecurityManager.Business.Models.TreeViewModels.UserAccessTreeViewModels.AccessReportSharePointObjectViewModel;

namespace MivaVex.SecurityManager.Reports.Export.Excel.Implementations
{
    public class GroupAccessReportExportExcel : ExportExcel
    {
        private readonly IMapper _mapper;

        public GroupAccessReportExportExcel(ExportDataSet exportData, IMapper mapper, int maxRowCount)
            : base(exportData, maxRowCount)
        {
            _mapper = mapper;
        }

        protected override IEnumerable<object> getDataSource()
        {
            var siteTypeDictionary = new Dictionary<int, SiteTypeEnum>(); 
            // Cast throws if the base stream yields anything other than a TreeExportEntry. Entries
            // whose node is not a SharePoint object produce no row.
            foreach (var exportEntry in base.getDataSource().Cast<TreeExportEntry>())
            {
                if (exportEntry.Node is AccessReportSharePointObject sharePointObject)
                {
                    // Only level-1 entries feed the site type table; a later level-1 entry with
                    // the same site collection id overwrites the earlier value.
                    if (exportEntry.ExportLevel == 1)
                    {
                        if (sharePointObject.SiteCollectionId.HasValue)
                        {
                            siteTypeDictionary[sharePointObject.SiteCollectionId.Value] = sharePointObject.SiteType;
                        }
                    }
                    // Objects with permissions only on child objects still record their site type
                    // above but produce no row.
                    if(!sharePointObject.PermissionsOnChildObjectsOnly)
                    {
                        yield return _mapper.Map<AccessReportSharePointObject, GroupAccessExportViewModel>(sharePointObject, opt => opt.AfterMap((src, dest) =>
                        {
                            dest.GroupDisplayName = src.Principal?.Name;
                            if (src.Principal is GroupAccessGroupsView groupAccessGroupView)
                            {
                                dest.GroupTypeDisplayName = groupAccessGroupView.GroupTypeDisplayName;
                            }
                            if (dest.SiteCollectionId.HasValue)
                            {
                                // The lookup runs while this entry is mapped, so it sees only
                                // level-1 entries already streamed, including this one if it is
                                // level 1. Example: an entry for site collection 7 that arrives
                                // before any level-1 entry for 7 gets ClassicSite.
                                var hasSiteType = siteTypeDictionary.TryGetValue(dest.SiteCollectionId.Value, out SiteTypeEnum siteType);
                                dest.SiteType = hasSiteType ? siteType : SiteTypeEnum.ClassicSite;
                            }
                        }));
                    }
                }
            }
        }
    }
}

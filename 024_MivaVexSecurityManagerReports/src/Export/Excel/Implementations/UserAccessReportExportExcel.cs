/*
 * Flattens the base class's tree export entries into UserAccessExportViewModel rows for the Excel
 * sheet, mapping each qualifying node with the injected mapper. Rows are yielded lazily, and a
 * site-collection-to-site-type dictionary built from level-1 entries in the same pass fills in
 * site types that mapped rows leave at the default.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Business.Models.TreeViewModels.UserAccessTreeViewModels;
using MivaVex.SecurityManager.Reports.Export.Utils;
using System.Collections.Generic;
using System.Linq;

namespace MivaVex.SecurityManager.Reports.Export.Excel.Implementations
{
    public class UserAccessReportExportExcel : ExportExcel
    {
        private readonly IMapper _mapper;

        public UserAccessReportExportExcel(ExportDataSet exportData, IMapper mapper, int maxRowCount)
            : base(exportData, maxRowCount)
        {
            _mapper = mapper;
        }

        protected override IEnumerable<object> getDataSource()
        {
            // Filled during the same iteration, so a row can only inherit a site type from a
            // level-1 entry enumerated before it.
            var siteTypeDictionary = new Dictionary<int, SiteTypeEnum>();
            foreach (TreeExportEntry entry in base.getDataSource().Cast<TreeExportEntry>())
            {
                // Entries whose node is not a user-access SharePoint object give no row and record
                // no site type.
                if (!(entry.Node is UserAccessSharePointObjectViewModel node))
                {
                    continue;
                }
                if (entry.ExportLevel == 1 && node.SiteCollectionId.HasValue)
                {
                    siteTypeDictionary[node.SiteCollectionId.Value] = node.SiteType;
                }
                // Nodes flagged as permissions on child objects only or as multiple access are
                // skipped, though a level-1 one still records its site type above.
                if (!node.PermissionsOnChildObjectsOnly && !node.IsMultipleAccess)
                {
                    yield return _mapper.Map<UserAccessSharePointObjectViewModel, UserAccessExportViewModel>(node, delegate (IMappingOperationOptions<UserAccessSharePointObjectViewModel, UserAccessExportViewModel> opt)
                    {
                        opt.AfterMap(delegate (UserAccessSharePointObjectViewModel src, UserAccessExportViewModel dest)
                        {
                            dest.UserDisplayName = src.Principal?.Name;
                            dest.Username = src.Principal?.Username;
                            // Detail names are joined in order, e.g. names A and B give "A => B";
                            // null Details gives an empty string.
                            dest.DetailsXLSX = ((src.Details == null) ? string.Empty : string.Join(" => ", src.Details.Select((DetailsComplex x) => x.Name)));
                            // A row left at the default site type takes the one recorded for its
                            // site collection, or stays default if none was recorded yet.
                            if (dest.SiteType == default(SiteTypeEnum) && dest.SiteCollectionId.HasValue)
                            {
                                dest.SiteType = (siteTypeDictionary.TryGetValue(dest.SiteCollectionId.Value, out var value) ? value : default(SiteTypeEnum));
                            }
                        });
                    });
                }
            }
        }
    }
}

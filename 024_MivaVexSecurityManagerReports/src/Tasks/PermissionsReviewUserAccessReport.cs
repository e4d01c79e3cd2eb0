/*
 * Adapts the user access report for access reviews by dropping one tree level and switching to a
 * review-specific column model. All querying is inherited from the base report.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;
using MivaVex.SecurityManager.Business.Models.GridViewModels.Tasks;
using MivaVex.SecurityManager.Reports.UserReports;

namespace MivaVex.SecurityManager.Reports.Tasks
{
    [ReportDescriptor(ReportTypeEnum.PermissionsReview_UserAccess, "User Access", "$Resources:Business,Reports.ReportDescription.UserPermissionsDetails")]
    public class PermissionsReviewUserAccessReport : UserAccessReport
    {
        public PermissionsReviewUserAccessReport(ITenantRepository tenantRepository, ISitesRepository sitesRepository, IPrincipalRepository principalRepository, 
            ISharePointObjectsRepository sharePointObjectsRepository, IReportRepository reportRepository, IUnifiedGroupsRepository unifiedGroupsRepository, IMapper mapper) 
            : base(tenantRepository, sitesRepository, principalRepository, sharePointObjectsRepository, reportRepository, unifiedGroupsRepository, mapper)
        {
        }

        /// <summary>
        /// Replaces the result's children with those of its first child, so the top node's entries
        /// become top-level rows. The base data must have at least one child, and it must be a
        /// TreeListData: First throws on an empty list and the cast throws on any other type. Any
        /// further top-level children are discarded.
        /// </summary>
        protected override async Task<FlatTreeListData> loadDataInternal()
        {
            var data = await base.loadDataInternal();
            var root = (TreeListData)data.Children.First();
            data.Children = root.Children;
            return data;
        }
        /// <summary>
        /// Columns come from the review-specific SharePoint object model regardless of dataType.
        /// </summary>
        protected override System.Collections.Generic.List<ColumnDefinition> generateReportColumnDefinitions(System.Type dataType = null)
        {
            return base.generateReportColumnDefinitions(typeof(PermissionsReviewUserAccessSharePointObjectViewModel));
        }
    }
}

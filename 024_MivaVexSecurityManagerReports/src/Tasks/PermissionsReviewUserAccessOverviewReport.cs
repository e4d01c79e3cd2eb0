/*
 * Reuses the user access overview report for access reviews, registering it under its own report
 * type with single-row selection. Data loading is inherited unchanged; only the column layout
 * differs.
 */
using System.Collections.Generic;
using AutoMapper;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Business.Models.GridViewModels.Tasks;
using MivaVex.SecurityManager.Reports.UserReports;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;

namespace MivaVex.SecurityManager.Reports.Tasks
{
    [ReportDescriptor(ReportTypeEnum.PermissionsReview_AccessOverview, "Users", "$Resources:Business,Reports.ReportDescription.UserAccessOverview", SelectionType = Business.Enums.GridSelectionTypeEnum.Single)]
    public class PermissionsReviewUserAccessOverviewReport : UserAccessOverviewReport
    {
        public PermissionsReviewUserAccessOverviewReport(ITenantRepository tenantRepository, ISitesRepository sitesRepository, 
            ISharePointObjectsRepository sharePointObjectsRepository, IPrincipalRepository principalRepository,
            IUnifiedGroupsRepository unifiedGroupsRepository, IMapper mapper) : base(tenantRepository, sitesRepository, sharePointObjectsRepository,
            principalRepository, unifiedGroupsRepository, mapper)
        {
        }


        /// <summary>
        /// Ignores the dataType argument and always builds columns from the review-specific grid
        /// model, so review screens show that model's column set instead of the base report's.
        /// </summary>
        protected override List<ColumnDefinition> generateReportColumnDefinitions(System.Type dataType = null)
        {
            return base.generateReportColumnDefinitions(typeof(PermissionsReviewUserAccessOverviewGridViewModel));
        }
    }
}

/*
 * Lists each user's activity across workloads as a table, for the period chosen in the analytics
 * date filter. One Voyager call returns all users. Each returned account becomes one row holding
 * its display name, and its usages are spread over workload columns by MapWorkloads.
 */
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Filters;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Filters.DTOs;
using MivaVex.SecurityManager.Business.Services;
using MivaVex.SecurityManager.Business.Services.Factories;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using MivaVex.SecurityManager.Reports.Voyager.ViewModel;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Reports.Voyager
{

    [ReportDescriptor(ReportTypeEnum.UserActivity, "User Activity", "$Resources:Business,Reports.ReportDescription.UserActivityReport")]
    public class UserActivityReport : VoyagerReportBase<ActivityRowViewModel, IEnumerable<ActivityRowViewModel>>
    {
        /// <summary>
        /// Takes no repositories or mapper, because all data comes from the Voyager client.
        /// </summary>
        public UserActivityReport(IVoyagerServiceClientFactory voyagerServiceClientFactory, ITenantRepository tenantRepository)
            : base(voyagerServiceClientFactory, tenantRepository)
        {
            ReportSettings.ControlType = ReportControlTypeEnum.Table;
            // The date filter is the only filter registered, so the rows are not limited to a site
            // or a user.
            registerFilter(BuiltinFilters.AnalyticsDateFilter);
        }

        protected override async Task<IEnumerable<ActivityRowViewModel>> loadDataInternal()
        {
            var client = createVoyagerServiceClient();
            // No period argument is passed here, so the base helper's own handling decides the
            // range.
            var dateRange = getAnalyticsDateFilterValue();
            var userActivity = await client.GetUserActivityReport(dateRange.From, dateRange.To);

            var list = new List<ActivityRowViewModel>();
            // Rows keep the order in which the service returns them, with one row per account.
            foreach (var userAcc in userActivity.Result)
            {
                // Only the display name is copied directly, and all usage figures are set by
                // MapWorkloads.
                var user = new ActivityRowViewModel() { DisplayName = userAcc.UserInfo.DisplayName };

                user.MapWorkloads(userAcc.Usages);
                list.Add(user);
            }
            // Returns a fully built list, so the service result is not enumerated again later.
            return list;
        }
    }
}

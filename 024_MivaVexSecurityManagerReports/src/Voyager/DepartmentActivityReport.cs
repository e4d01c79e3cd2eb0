using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Services.Factories;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using MivaVex.SecurityManager.Reports.Voyager.ViewModel;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Reports.Voyager
{
    /// <summary>
    /// Workload usage per department: one table row for each department the analytics service
    /// returns, with the same workload columns as the user activity report.
    /// </summary>
    [ReportDescriptor(ReportTypeEnum.DepartmentActivity, "Department Activity", "$Resources:Business,Reports.ReportDescription.DepartmentActivityReport")]
    public class DepartmentActivityReport : VoyagerReportBase<ActivityRowViewModel, IEnumerable<ActivityRowViewModel>>
    {
        public DepartmentActivityReport(IVoyagerServiceClientFactory voyagerServiceClientFactory, ITenantRepository tenantRepository)
            : base(voyagerServiceClientFactory, tenantRepository)
        {
            ReportSettings.ControlType = ReportControlTypeEnum.Table;
            registerFilter(BuiltinFilters.AnalyticsDateFilter);
        }

        protected override async Task<IEnumerable<ActivityRowViewModel>> loadDataInternal()
        {
            var client = createVoyagerServiceClient();
            var dateRange = getAnalyticsDateFilterValue();
            var departmentActivity = await client.GetDepartmentActivityReport(dateRange.From, dateRange.To);

            var list = new List<ActivityRowViewModel>();
            // Each department becomes one row named by the department; its workload columns are
            // filled from its usage entries.
            foreach (var department in departmentActivity.Result)
            {
                var row = new ActivityRowViewModel() { DisplayName = department.Department };

                row.MapWorkloads(department.Usages);
                list.Add(row);
            }
            return list;
        }
    }
}

/*
 * Checks that mapping workload usages onto an activity row fills the column each workload name is
 * matched to, such as the email detail name onto Exchange, and leaves every other column at zero.
 */
using System.Collections.Generic;
using MivaVex.Point.Voyager;
using MivaVex.SecurityManager.Reports.Voyager.ViewModel;
using Xunit;

namespace Security.Tests.Reports
{
    public class ActivityRowViewModelTests
    {
        [Fact]
        public void WorkloadColumnsTakeTheUsageOfTheWorkloadOfTheirNameAndZeroWithoutOne()
        {
            var row = new ActivityRowViewModel();

            row.MapWorkloads(new List<WorkloadUsage>
            {
                new WorkloadUsage { Workload = "teamsuseractivityuserdetail", Usage = 1.5 },
                new WorkloadUsage { Workload = "Calls", Usage = 2 },
                new WorkloadUsage { Workload = "EmailActivityUserDetail", Usage = 3 },
                new WorkloadUsage { Workload = "SharePoint", Usage = 4 },
                new WorkloadUsage { Workload = "Unknown", Usage = 9 }
            });

            // The usage of "Unknown" (9) matches no column, so it appears in none of the asserted
            // values.
            Assert.Equal((1.5, 2d, 3d, 4d), (row.Teams, row.Calls, row.Exchange, row.Sharepoint));
            Assert.Equal((0d, 0d, 0d, 0d), (row.Stream, row.PowerBi, row.PowerApps, row.Yammer));
        }
    }
}

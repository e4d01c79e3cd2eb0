using System.Collections.Generic;
using System.Threading;
using MivaVex.SecurityManager.Application.DTOs.Report;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Reports;
using MivaVex.SecurityManager.Base.Reports;
using Moq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Security.Tests.Application
{
    public class ReportResponseConverterTests
    {
        [Fact]
        public void WriteJson_LeavesOutNullAndIgnoredPropertiesAndAddsTheReportsThrottlingState()
        {
            var report = new Mock<IReport>();
            report.SetupGet(r => r.ReportState).Returns(ReportStateEnum.EmptyReport);
            report.SetupGet(r => r.ReportColumnDefinitions).Returns(new List<ColumnDefinition>());
            report.SetupGet(r => r.ThrottlingState).Returns(ReportThrottlingStateEnum.Principals);
            report.Setup(r => r.GetAdditionalReportData()).Returns(new { Count = 3 });
            var response = new ReportResponseDTO(report.Object, ReportTypeEnum.ObjectPermissions, CancellationToken.None);

            var json = JObject.Parse(JsonConvert.SerializeObject(response));

            Assert.Equal((int)ReportStateEnum.EmptyReport, (int)json["ReportState"]);
            Assert.Equal(3, (int)json["ReportAdditionalData"]["Count"]);
            Assert.Equal((int)ReportThrottlingStateEnum.Principals, (int)json["throttlingState"]);
            foreach (var left in new[] { "ReportDataSource", "ReportSettings", "Filters", "ReportType", "CancellationToken", "InitialThrottlingState" })
            {
                Assert.Null(json[left]);
            }
        }
    }
}

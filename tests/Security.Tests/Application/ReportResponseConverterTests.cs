/*
 * Serializes a ReportResponseDTO over a mocked IReport with Json.NET and reads the result back as
 * a JObject, checking which properties are written. The first test covers the top-level fields.
 * The second covers how hidden rows, including a hidden row nested under another, are grouped by
 * their permissions scope under ReportDataSource.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using MivaVex.SecurityManager.Application.DTOs.Report;
using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;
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

            // Parsing into a JObject allows lookup by property name; the indexer gives null for a
            // property that was not written.
            var json = JObject.Parse(JsonConvert.SerializeObject(response));

            Assert.Equal((int)ReportStateEnum.EmptyReport, (int)json["ReportState"]);
            Assert.Equal(3, (int)json["ReportAdditionalData"]["Count"]);
            // The throttling state is written under the camel-case name throttlingState, read from
            // IReport.ThrottlingState.
            Assert.Equal((int)ReportThrottlingStateEnum.Principals, (int)json["throttlingState"]);
            // Each of these names must be absent from the written object.
            foreach (var left in new[] { "ReportDataSource", "ReportSettings", "Filters", "ReportType", "CancellationToken", "InitialThrottlingState" })
            {
                Assert.Null(json[left]);
            }
        }

        // A hidden row is written in its permissions scope's group, and so is a hidden row below it.
        [Fact]
        public void WriteJson_WritesAHiddenRowsHiddenChildInTheHiddenGroup()
        {
            // Both rows are hidden with scope 7, and the child sits in the parent's Children, not
            // at the root.
            var hiddenChild = new FlatTreeListData { DatabaseId = 2, Name = "Hidden child", IsHidden = true, SharePointObjectParentPermissionsScope = 7 };
            var hidden = new FlatTreeListData { DatabaseId = 1, Name = "Hidden", IsHidden = true, SharePointObjectParentPermissionsScope = 7, Children = new List<TreeListData> { hiddenChild } };
            var report = new Mock<IReport>();
            report.SetupGet(r => r.ReportColumnDefinitions).Returns(new List<ColumnDefinition>());
            // The generated tree's root holds only the hidden parent.
            report.Setup(r => r.GetGeneratedReportData()).Returns(new FlatTreeListData { Children = new List<TreeListData> { hidden } });
            var response = new ReportResponseDTO(report.Object, ReportTypeEnum.ObjectPermissions, CancellationToken.None);

            var json = JObject.Parse(JsonConvert.SerializeObject(response));

            // Groups are keyed by the scope id as a string, so scope 7 is "7"; the assertion
            // checks the order too: parent, then child.
            var group = (JArray)json["ReportDataSource"]["hiddenDataSource"]["7"];
            Assert.Equal(new[] { "Hidden", "Hidden child" }, group.Select(row => (string)row["Name"]));
        }
    }
}

/*
 * Checks the report factory's mapping from report ids to report classes and to their catalogue
 * entries, using a factory built with every constructor argument null.
 */
using System;
using System.Linq;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Reports.ReportFactory;
using MivaVex.SecurityManager.Reports.SiteDetailsReports;
using MivaVex.SecurityManager.Reports.Voyager;
using Xunit;

namespace Security.Tests.Reports
{
    public class ReportFactoryTests
    {
        // The factory's services are only handed on to the reports it builds.
        private static ReportFactory createFactory()
        {
            // Single requires exactly one public constructor; the new array has one slot per
            // parameter and holds only nulls, so no dependency is supplied.
            var constructor = typeof(ReportFactory).GetConstructors().Single();
            return (ReportFactory)constructor.Invoke(new object[constructor.GetParameters().Length]);
        }

        [Theory]
        [InlineData(ReportTypeEnum.UserActivity, typeof(UserActivityReport))]
        [InlineData(ReportTypeEnum.DepartmentActivity, typeof(DepartmentActivityReport))]
        [InlineData(ReportTypeEnum.MostPopularContent, typeof(MostPopularContentReport))]
        [InlineData(ReportTypeEnum.ActiveCallCollaborators, typeof(ActiveCallCollaboratorsReport))]
        [InlineData(ReportTypeEnum.AdoptionUsers, typeof(AdoptionUsageReport))]
        [InlineData(ReportTypeEnum.InactiveContent, typeof(InactiveContentReport))]
        // Without an analytics endpoint configured, the content report is the plain one.
        [InlineData(ReportTypeEnum.Content, typeof(SiteContentReport))]
        public void GivesTheRegisteredReportClassForAReportId(ReportTypeEnum reportType, Type expected)
        {
            var report = createFactory().GetReport(reportType);

            // IsType demands the exact class, so a subclass of the expected report would fail.
            Assert.IsType(expected, report);
        }

        [Fact]
        public void TheCatalogueDescribesEachReportFromItsOwnInstance()
        {
            var factory = createFactory();

            // The entry for ActiveCollaborators is expected to be a tree list that offers the
            // analytics department filter.
            var info = factory.GetRegisteredReportInfo(ReportTypeEnum.ActiveCollaborators);

            Assert.Equal(ReportControlTypeEnum.TreeList, info.ControlType);
            Assert.Contains(BuiltinFilters.AnalyticsDepartmentFilter, info.Filters.Keys);
        }

        [Fact]
        public void AnUnregisteredReportIdGivesNoReport()
        {
            var factory = createFactory();

            // -1 is not a registered id, and both lookups are expected to return null rather than
            // throw.
            Assert.Null(factory.GetReport((ReportTypeEnum)(-1)));
            Assert.Null(factory.GetRegisteredReportInfo((ReportTypeEnum)(-1)));
        }
    }
}

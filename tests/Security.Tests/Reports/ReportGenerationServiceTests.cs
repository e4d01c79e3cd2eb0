/*
 * Checks that when a report's data load throws one of the refusal exceptions, report generation
 * passes that same exception object to its caller. The factory mock hands out the throwing report
 * for one report id, and the service's other dependencies are null.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Reports;
using MivaVex.SecurityManager.Business.Exceptions;
using MivaVex.SecurityManager.Business.Exceptions.ReportGeneration;
using MivaVex.SecurityManager.Reports.ReportFactory;
using MivaVex.SecurityManager.Reports.ReportGenerator;
using Moq;
using Xunit;

namespace Security.Tests.Reports
{
    public class ReportGenerationServiceTests
    {
        /// <summary>
        /// The expression body creates new exception instances each time the property is read.
        /// </summary>
        public static TheoryData<Exception> Refusals => new TheoryData<Exception>
        {
            new UnauthorizedReportGenerationException(),
            new NotGlobalAdministratorException(),
        };

        [Theory]
        [MemberData(nameof(Refusals))]
        public async Task ARefusedReportRequestReachesTheCallerUnchanged(Exception refusal)
        {
            var report = new Mock<IReport>();
            report.Setup(x => x.LoadReportData(It.IsAny<IFilters>(), It.IsAny<IPointSecurityContext>(), It.IsAny<CancellationToken>())).ThrowsAsync(refusal);
            var factory = new Mock<IReportFactory>();
            factory.Setup(x => x.GetReport(ReportTypeEnum.AD_Hierarchy)).Returns(report.Object);
            var service = new ReportGenerationService(factory.Object, null, null, null);

            var thrown = await Assert.ThrowsAnyAsync<Exception>(() => service.GenerateReport(ReportTypeEnum.AD_Hierarchy, null, null, CancellationToken.None));

            // Same requires the identical instance, so wrapping the refusal or throwing a new
            // exception fails; ThrowsAnyAsync alone would also accept derived types.
            Assert.Same(refusal, thrown);
        }
    }
}

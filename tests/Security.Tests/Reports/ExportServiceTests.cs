/*
 * Exercises a scheduled PDF export. Mocked generation and factory services supply a one-row grid
 * report and its name, the row-limit option allows 100 rows, and the storage mock keeps the
 * uploaded bytes. The bytes are then read as text to check the PDF signature, the report title and
 * which column values were printed.
 */
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Business.Enums;
using MivaVex.SecurityManager.Business.Export;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Reports.Export;
using MivaVex.SecurityManager.Reports.ReportFactory;
using Moq;
using Xunit;

namespace Security.Tests.Reports
{
    public class ExportServiceTests
    {
        /// <summary>
        /// A grid row with one extra property, so each column below binds to a field of its own.
        /// </summary>
        public class SiteRow : GridRowData
        {
            public string Owner { get; set; }
        }

        /// <summary>
        /// Builds a column whose display value and data field are both the given property name; the
        /// printable format decides which exports include it.
        /// </summary>
        private static ColumnDefinition column(string field, string header, ExportFormatTypeEnum printable)
        {
            var definition = new ColumnDefinition { HeaderText = header, PrintableFormatType = printable };
            definition.SetDisplayValue(field);
            definition.SetDataField(field);
            return definition;
        }

        [Fact]
        public async Task PdfExportStoresAPdfHoldingTheHeaderAndTheRowsOfThePdfColumns()
        {
            var report = new Mock<IReport>();
            report.Setup(x => x.ReportState).Returns(ReportStateEnum.Ok);
            report.Setup(x => x.GetGeneratedReportData()).Returns(new List<GridRowData> { new SiteRow { Name = "Marketing site", Owner = "Excel only owner" } });
            report.Setup(x => x.ReportColumnDefinitions).Returns(new List<ColumnDefinition>
            {
                column("Name", "Site name", ExportFormatTypeEnum.All),
                column("Owner", "Owner", ExportFormatTypeEnum.XLSX),
            });
            var generation = new Mock<IReportGenerationService>();
            // Matches only a call whose first three arguments are null; any other call gets null
            // from this loose mock.
            generation.Setup(x => x.GetReportFilters(null, null, null, It.IsAny<IPointSecurityContext>(), It.IsAny<CancellationToken>())).ReturnsAsync(new Mock<IFilters>().Object);
            generation.Setup(x => x.GenerateReport(ReportTypeEnum.Teams_TeamsWithPrivateChannels, It.IsAny<IFilters>(), It.IsAny<IPointSecurityContext>(), It.IsAny<CancellationToken>())).ReturnsAsync(report.Object);
            var factory = new Mock<IReportFactory>();
            factory.Setup(x => x.GetRegisteredReportInfo(ReportTypeEnum.Teams_TeamsWithPrivateChannels)).Returns(new RegisteredReportInfo { ReportName = "Teams report", ControlType = ReportControlTypeEnum.Grid });
            var options = new Mock<IGlobalOptionsService>();
            // One row is far below the limit of 100, so the row cap does not cut the output.
            options.Setup(x => x.GetOption_Integer(OptionIDEnum.MaxNumberOfRowsInReportExportPdf)).ReturnsAsync(100);
            byte[] stored = null;
            var storage = new Mock<IFileStorageRepository>();
            // The cast expects the service to upload a MemoryStream; ToArray copies the whole
            // buffer regardless of the stream's position.
            storage.Setup(x => x.UploadFile("key-1", It.IsAny<string>(), It.IsAny<Stream>()))
                .Callback<string, string, Stream>((name, folder, stream) => stored = ((MemoryStream)stream).ToArray())
                .Returns(Task.CompletedTask);
            var service = new ExportService(generation.Object, factory.Object, null, null, new Mock<IPointSecurityContextFactory>().Object, null, options.Object, storage.Object);

            // Outside a web host, System.Web's HTML encoder (first used by the export) swaps the
            // process's configuration system for the web one, which has no App.config settings;
            // the tests after this one read App.config, so the swap is undone.
            var configSystem = typeof(ConfigurationManager).GetFields(BindingFlags.NonPublic | BindingFlags.Static).Single(f => f.FieldType.Name == "IInternalConfigSystem");
            var original = configSystem.GetValue(null);
            ReportStateEnum state;
            try
            {
                state = await service.ExportScheduled(new QueuedReport { ReportKey = "key-1", ReportType = ReportTypeEnum.Teams_TeamsWithPrivateChannels, ExportType = ExportFormatTypeEnum.PDF });
            }
            finally
            {
                configSystem.SetValue(null, original);
            }

            Assert.Equal(ReportStateEnum.Ok, state);
            // ISO-8859-1 maps each byte to exactly one character, so the raw PDF bytes can be
            // searched as text; the title appears as a PDF literal string inside parentheses.
            var pdf = Encoding.GetEncoding("ISO-8859-1").GetString(stored);
            Assert.StartsWith("%PDF", pdf);
            Assert.Contains("(Teams report)", pdf);
            Assert.Contains("Marketing site", pdf);
            // A column printable only in Excel is left out of the PDF.
            Assert.DoesNotContain("Excel only owner", pdf);
        }
    }
}

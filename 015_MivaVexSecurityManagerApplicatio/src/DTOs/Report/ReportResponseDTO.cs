/*
 * Builds the API response for a generated report from an IReport, capturing its state, its visible
 * columns, its data and its throttling state. Serialization always goes through
 * ReportResponseConverter, which trims ReportDataSource and appends throttlingState.
 */
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.TransferObjects;
using MivaVex.SecurityManager.Base.Interfaces.Reports;
using MivaVex.SecurityManager.Base.Reports;
using Newtonsoft.Json;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Business.Filters;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MivaVex.SecurityManager.Application.DTOs.Report
{
    // APIexport
    // TSexport:default
    [JsonConverter(typeof(ReportResponseConverter))]
    public class ReportResponseDTO
    {
        // TSemit
        public ReportStateEnum ReportState { get; set; }

        // TSemit
        public List<ColumnDefinition> ReportColumns { get; set; }

        // TSemit
        public ReportBaseSettingsDTO ReportSettings { get; set; }

        // TSemit
        public object ReportDataSource { get; set; }

        // TSemit
        public object ReportAdditionalData { get; set; }

        // TSemit
        public Dictionary<Guid, FilterSettings> Filters { get; set; }

        // TSemit
        public DateTime GeneratedDateTime { get; set; }

        /// <summary>
        /// The JsonIgnore members stay out of the serializer contract, so the converter's property
        /// loop skips them. The converter reads them directly instead.
        /// </summary>
        [JsonIgnore]
        public ReportThrottlingStateEnum InitialThrottlingState { get; private set; }

        [JsonIgnore]
        public System.Threading.CancellationToken CancellationToken { get; private set; }

        [JsonIgnore]
        public ReportTypeEnum ReportType { get; set; }

        /// <summary>
        /// Only columns with IsAvailableOnReport are kept. GeneratedDateTime is taken in UTC at
        /// construction. ReportSettings and Filters are not set here, so they stay null unless
        /// assigned afterwards, and the converter then omits them.
        /// </summary>
        public ReportResponseDTO(IReport report, ReportTypeEnum reportType, System.Threading.CancellationToken cancellationToken)
        {
            ReportState = report.ReportState;
            ReportColumns = report.ReportColumnDefinitions.Where(x => x.IsAvailableOnReport).ToList();
            ReportDataSource = report.GetGeneratedReportData();
            ReportAdditionalData = report.GetAdditionalReportData();
            InitialThrottlingState = report.ThrottlingState;
            GeneratedDateTime = DateTime.UtcNow;
            CancellationToken = cancellationToken;
            ReportType = reportType;
        }
    }
}

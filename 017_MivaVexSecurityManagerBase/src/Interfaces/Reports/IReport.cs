namespace MivaVex.SecurityManager.Base.Interfaces.Reports
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    using MivaVex.SecurityManager.Base.Enums.Reports;
    using MivaVex.SecurityManager.Base.Reports;

    /// <summary>
    /// Base interface for each report
    /// </summary>
    public interface IReport
    {
        /// <summary>
        /// Load report data from database
        /// </summary>
        Task LoadReportData(IFilters filters, IPointSecurityContext securityContext, CancellationToken token);

        /// <summary>
        /// Returned as object, so the caller must know which concrete type each report produces.
        /// </summary>
        object GetGeneratedReportData();

        /// <returns>Additional report data</returns>
        object GetAdditionalReportData();

        /// <summary>
        /// Describes the columns of the generated data.
        /// </summary>
        List<ColumnDefinition> ReportColumnDefinitions { get; }

        /// <summary>
        /// Check this before reading the generated data.
        /// </summary>
        ReportStateEnum ReportState { get; }

        /// <returns>Returns throttle type if any report has been throttled</returns>
        ReportThrottlingStateEnum ThrottlingState { get; }
    }
}

using System.Collections.Generic;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Reports;
using MivaVex.SecurityManager.Reports.Base;

namespace MivaVex.SecurityManager.Reports.ReportFactory
{
    /// <summary>
    /// Generally simple factory for creating report instances
    /// </summary>
    public interface IReportFactory
    {
        /// <summary>
        /// Get specific report instance
        /// </summary>
        /// <param name="reportType"></param>
        /// <returns></returns>
        IReport GetReport(ReportTypeEnum reportType);

        /// <summary>
        /// Gets information about registered reports in a flat structure
        /// </summary>
        /// <returns></returns>
        List<RegisteredReportInfo> GetFlatRegisteredReportInfos();

        /// <summary>
        /// Gets information about specific report
        /// </summary>
        /// <param name="reportType"></param>
        /// <returns></returns>
        RegisteredReportInfo GetRegisteredReportInfo(ReportTypeEnum reportType);
    }
}

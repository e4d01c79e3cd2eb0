/*
 * Single asynchronous entry point that turns a report type, an IFilters and a security context
 * into an IReport, cancellable through the token.
 */
using MivaVex.SecurityManager.Base.Enums.Reports;
using System.Threading;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Base.Interfaces.Reports
{
    public interface IReportGenerator
    {
        Task<IReport> GenerateReport(ReportTypeEnum reportType, IFilters filters, IPointSecurityContext securityContext, CancellationToken cancellationToken);
    }
}

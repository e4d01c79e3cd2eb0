/*
 * Contract for report export: exporting with progress or on a schedule, a queue of reports with
 * enqueue and next-item calls, and reading stored exports by report key.
 */
using System.Threading.Tasks;
using System.IO;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Business.Enums;
using MivaVex.SecurityManager.Business.Export;

namespace MivaVex.SecurityManager.Business.Services.Contracts
{
    public interface IExportService
    {
        Task<string> ExportWithProgress(QueuedReport queuedReport, IProgressNotifier progressNotifier);
        Task<ReportStateEnum> ExportScheduled(QueuedReport queuedReport);
        /// <summary>
        /// Enqueuing returns an ExportQueueStatusEnum that describes the queue outcome.
        /// </summary>
        ExportQueueStatusEnum EnqueueReportForExport(QueuedReport queuedReport);
        QueuedReport GetNextReportFromExportQueue();
        /// <summary>
        /// Marks a queued report whose file has been stored as ready.
        /// </summary>
        void SetQueuedReportAsReady(QueuedReport queuedReport);
        Task<Stream> GetExportedReportFromStorage(string reportKey);
        /// <summary>
        /// A caller can check FileExists before reading the same report key from storage.
        /// </summary>
        Task<bool> FileExists(string reportKey);
    }
}

/*
 * Runs one queued report export and records how it went. The manager stamps a tenant and start
 * time at construction. ExportReport then drives the export service with a progress notifier,
 * marks the report ready, fills in the remaining operation data and sends it as a telemetry event.
 * A manager holds a single ExportQueueOperationData, so reusing an instance would overwrite that
 * record; the handler creates a new one per message. Failures are logged and turned into a null
 * return.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.ApplicationTelemetry;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Reports;
using MivaVex.SecurityManager.Base.Interfaces.UserActions;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Export;
using MivaVex.SecurityManager.Business.Services.Contracts;

namespace MivaVex.SecurityManager.ExportQueueWorker
{
    public class ExportQueueManager
    {
        private readonly ExportQueueOperationData _operationDetails;

        private readonly IExportService _exportService;
        private readonly IReportGenerationService _reportGenerationService;
        private readonly IUserActionHelper _userActionHelper;
        private readonly IPointSecurityContext _pointSecurityContext;
        private readonly IApplicationTelemetryService _applicationTelemetryService;

        public ExportQueueManager(int tenantId,
            IExportService exportService,
            IReportGenerationService reportGenerationService,
            IUserActionHelper userActionHelper,
            IPointSecurityContext pointSecurityContext,
            IApplicationTelemetryService applicationTelemetryService)
        {
            _exportService = exportService;
            _reportGenerationService = reportGenerationService;
            _userActionHelper = userActionHelper;
            _pointSecurityContext = pointSecurityContext;
            _applicationTelemetryService = applicationTelemetryService;

            // StartTime is taken here rather than when ExportReport begins, so it includes any
            // time between construction and the call.
            _operationDetails = new ExportQueueOperationData
            {
                TenantId = tenantId,
                StartTime = DateTime.UtcNow
            };
        }

        /// <summary>
        /// Returns the key from ExportWithProgress, or null if any step throws, including the ready
        /// marking and the telemetry call. A key is returned only after the report has been marked
        /// ready and the event tracked.
        /// </summary>
        public async Task<string> ExportReport(QueuedReport queuedReport, IProgressNotifier progressNotifier)
        {
            try
            {
                var exportStopWatch = new Stopwatch();
                exportStopWatch.Start();

                // Progress is set to 0 before the export starts. ProgressChanged must be non-null,
                // or the catch turns this into a null result.
                progressNotifier.ProgressChanged.Invoke(0, "Exporting report");

                _operationDetails.ReportKey = await _exportService.ExportWithProgress(queuedReport, progressNotifier);

                // The original report data is cleared before the queued report is passed to
                // SetQueuedReportAsReady.
                queuedReport.ReportOriginalData = null;
                _exportService.SetQueuedReportAsReady(queuedReport);

                // The timing covers both the export and the ready marking, e.g. 2.5 seconds
                // elapsed gives ExportDurationInSeconds 2.5.
                exportStopWatch.Stop();

                _operationDetails.ExportDurationInSeconds = exportStopWatch.Elapsed.TotalSeconds;
                _operationDetails.ExportType = queuedReport.ExportType.ToString();
                _operationDetails.ReportName = queuedReport.ReportName;
                _operationDetails.ExecutedBy = queuedReport.PointUser?.UserName;

                _applicationTelemetryService.TrackEvent(_operationDetails.ToTelemetryEvent());
                return _operationDetails.ReportKey;
            }
            catch (Exception ex)
            {
                LogManager.WriteWarning($"Failed to export report with id: {queuedReport?.ReportKey}");
                LogManager.WriteException(ex);
            }

            return null;
        }
    }

    internal class ExportQueueOperationData
    {
        public int TenantId { get; set; }

        public string ExecutedBy { get; set; }

        public DateTime StartTime { get; set; }

        public string ReportName { get; set; }

        public string ExportType { get; set; }

        public string ReportKey { get; set; }

        public double ExportDurationInSeconds { get; set; }

        /// <summary>
        /// Builds one event named ExportQueueReportExported, with the fields as properties and the
        /// duration as a metric. The tenant id is converted to a string first.
        /// </summary>
        public ApplicationTelemetryEvent ToTelemetryEvent()
        {
            return ApplicationTelemetryEvent.Create("ExportQueueReportExported")
                .WithProperty("TenantId", TenantId.ToString())
                .WithProperty("StartTime", StartTime)
                .WithProperty("ExecutedBy", ExecutedBy)
                .WithProperty("ReportName", ReportName)
                .WithProperty("ExportType", ExportType)
                .WithProperty("ReportKey", ReportKey)
                .WithMetric("ExportDurationInSeconds", ExportDurationInSeconds);
        }
    }
}

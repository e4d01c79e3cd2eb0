/*
 * Handles one export request from the bus. It takes the next queued report from the export
 * service, exports it under the security context of that report's user with progress reporting,
 * and publishes a return command to the application queue when a report key comes back. A new
 * ExportQueueManager and progress notifier are built for each message, so no export state carries
 * over between messages. Any exception raised inside Handle is caught and logged, not rethrown.
 */
using System;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Reports;
using MivaVex.SecurityManager.Base.Interfaces.UserActions;
using MivaVex.SecurityManager.Base.Notifier;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.ServiceBus.Abstractions;
using MivaVex.SecurityManager.WorkerUtils;
using MivaVex.SecurityManager.Base.ApplicationTelemetry;

namespace MivaVex.SecurityManager.ExportQueueWorker.Bus
{
    public class ExportQueueCommandHandler : ICommandBusHandler<ExportQueueCommand>
    {
        private readonly ICommandBus _bus;

        private readonly IExportService _exportService;
        private readonly IReportGenerationService _reportGenerationService;
        private readonly IUserActionHelper _userActionHelper;
        private readonly IPointSecurityContextFactory _pointSecurityContextFactory;
        private readonly IUserActionsProgressNotifierService _progressNotifierService;
        private readonly IApplicationTelemetryService _applicationTelemetryService;

        public ExportQueueCommandHandler(ICommandBus bus,
                                         IExportService exportService,
                                         IReportGenerationService reportGenerationService,
                                         IUserActionHelper userActionHelper,
                                         IPointSecurityContextFactory pointSecurityContextFactory,
                                         IUserActionsProgressNotifierService progressNotifierService,
                                         IApplicationTelemetryService applicationTelemetryService)
        {
            _bus = bus;

            _exportService = exportService;
            _reportGenerationService = reportGenerationService;
            _userActionHelper = userActionHelper;
            _pointSecurityContextFactory = pointSecurityContextFactory;
            _progressNotifierService = progressNotifierService;
            _applicationTelemetryService = applicationTelemetryService;
        }

        /// <summary>
        /// The report processed is whichever one GetNextReportFromExportQueue returns, not one
        /// looked up by command.ReportKey. The command supplies the tenant id handed to the
        /// manager, the notifier id, and the name used in log messages.
        /// </summary>
        public async Task Handle(ExportQueueCommand command)
        {
            try
            {
                var queuedReport = _exportService.GetNextReportFromExportQueue();
                // A null result means the queue gave nothing to export; that case only logs a
                // warning and publishes nothing.
                if (queuedReport != null)
                {
                    // The security context is built from the user stored on the queued report, so
                    // the export runs as that user.
                    var userPointContext = _pointSecurityContextFactory.CreateSecurityContext(queuedReport.PointUser);

                    var exportQueueManager = new ExportQueueManager(command.TenantId,
                                                                      _exportService,
                                                                      _reportGenerationService,
                                                                      _userActionHelper,
                                                                      userPointContext,
                                                                      _applicationTelemetryService);
                    // The notifier state takes its tenant from the queued report and marks the job
                    // as a report export.
                    var progressNotifierState = new ProgressNotifierInitialState(queuedReport.TenantId, Base.Enums.ProgressJobTypeEnum.ReportExport, null, userPointContext);
                    var progressNotifier = _progressNotifierService.CreateProgressNotifier(command.NotifierId, progressNotifierState);

                    // ExportReport catches its own exceptions and returns null on failure, so a
                    // failed export arrives here as a null key rather than an exception.
                    var reportKey = await exportQueueManager.ExportReport(queuedReport, progressNotifier);

                    if (!string.IsNullOrEmpty(reportKey))
                    {
                        // The key is escaped with Uri.EscapeDataString before publishing, e.g.
                        // "a/b c" becomes "a%2Fb%20c". The requester id is read from
                        // queuedReport.PointUser, so a null user here throws and is logged by the
                        // catch below.
                        var returnCommand = new ExportQueueReturnCommand(queuedReport.TenantId,
                                                                        queuedReport.PointUser.Id,
                                                                        queuedReport.ExportType,
                                                                        queuedReport.ReportName,
                                                                        Uri.EscapeDataString(reportKey)
                        );
                        await _bus.Publish(returnCommand, QueueNames.ApplicationQueue);
                    }
                    else
                    {
                        LogManager.WriteWarning($"Error while exporting, reportKey is not valid for {command?.ReportName}");
                    }
                }
                else
                {
                    LogManager.WriteWarning($"Failed to get report: {command?.ReportName} from queue.");
                }
            }
            catch (Exception ex)
            {
                LogManager.WriteException(ex, "Failed to get report: " + command?.ReportName + " from queue.");
            }
        }

        /// <summary>
        /// Returns the constant 0 for every message.
        /// </summary>
        public int GetMessagePriority()
        {
            return 0;
        }
    }
}

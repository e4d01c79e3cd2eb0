/*
 * Tests ExportQueueCommandHandler.Handle with hand-written fakes. The handler takes the next
 * report from the export service rather than from the command and exports it. It then marks the
 * report ready with its original data cleared and publishes an ExportQueueReturnCommand to the
 * application queue. An export that throws, or a queue that returns no report, ends with nothing
 * marked and nothing published, and Handle does not throw. The fakes record calls in public lists
 * the tests assert on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Principal;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.ApplicationTelemetry;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Notifier;
using MivaVex.SecurityManager.Business.Enums;
using MivaVex.SecurityManager.Business.Export;
using MivaVex.SecurityManager.Business.RoleBasedSecurity;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.ExportQueueWorker.Bus;
using MivaVex.SecurityManager.ServiceBus.Abstractions;
using MivaVex.SecurityManager.WorkerUtils;
using Xunit;

namespace Security.Tests.ExportQueueWorker
{
    public class ExportQueueCommandHandlerTests
    {
        /// <summary>
        /// In this export service fake, Next stands for the head of the queue, and reports marked
        /// ready are recorded.
        /// </summary>
        private class FakeExportService : IExportService
        {
            public QueuedReport Next;
            /// <summary>
            /// When set, ExportWithProgress throws it instead of exporting.
            /// </summary>
            public Exception ExportFailure;
            public readonly List<QueuedReport> MarkedReady = new List<QueuedReport>();

            public Task<string> ExportWithProgress(QueuedReport queuedReport, IProgressNotifier progressNotifier)
            {
                if (ExportFailure != null)
                {
                    throw ExportFailure;
                }
                // A successful export returns the report's own key.
                return Task.FromResult(queuedReport.ReportKey);
            }

            /// <summary>
            /// The remaining members throw NotSupportedException.
            /// </summary>
            public Task<ReportStateEnum> ExportScheduled(QueuedReport queuedReport) => throw new NotSupportedException();
            public ExportQueueStatusEnum EnqueueReportForExport(QueuedReport queuedReport) => throw new NotSupportedException();
            /// <summary>
            /// A null Next makes the queue look empty to the handler.
            /// </summary>
            public QueuedReport GetNextReportFromExportQueue() => Next;
            public void SetQueuedReportAsReady(QueuedReport queuedReport) => MarkedReady.Add(queuedReport);
            public Task<Stream> GetExportedReportFromStorage(string reportKey) => throw new NotSupportedException();
            public Task<bool> FileExists(string reportKey) => throw new NotSupportedException();
        }

        private class RecordingBus : ICommandBus
        {
            /// <summary>
            /// Each published command is stored with the name of the queue it went to.
            /// </summary>
            public readonly List<(ServiceBusCommand Command, string Queue)> Published = new List<(ServiceBusCommand, string)>();

            public Task Publish(ServiceBusCommand command, string queueName, int priority = 0)
            {
                Published.Add((command, queueName));
                return Task.CompletedTask;
            }

            /// <summary>
            /// Subscribing does nothing; only publishing is recorded.
            /// </summary>
            public void Subscribe<TCommand, THandler>(string queueName) where TCommand : ServiceBusCommand where THandler : ICommandBusHandler<TCommand>
            {
            }
        }

        private class NoContexts : IPointSecurityContextFactory
        {
            /// <summary>
            /// Every context this factory creates is null.
            /// </summary>
            public IPointSecurityContext CreateSecurityContext(IPrincipal principal) => null;
            public IPointSecurityContext CreateSecurityContext(IPointUser pointUser) => null;
            public IPointSecurityContext CreateElevatedSecurityContext(IPointUser pointUser) => null;
        }

        /// <summary>
        /// This notifier accepts and ignores every progress event.
        /// </summary>
        private class Notifier : IProgressNotifier
        {
            public int Id => 1;
            public bool IsJobFinishedCalled => false;
            public Action<int, string> ProgressChanged { get; set; } = (progress, message) => { };
            public void OnJobStarted(object startData = null) { }
            public void OnJobUpdated(object updateData) { }
            public void OnJobFinished(object finishData = null) { }
            public void OnJobFinished(object finishData, ProgressActionStateEnum status) { }
        }

        /// <summary>
        /// Each factory method hands back a fresh no-op Notifier.
        /// </summary>
        private class Notifiers : IUserActionsProgressNotifierService
        {
            public IProgressNotifier CreateProgressNotifier(ProgressNotifierInitialState initialState) => new Notifier();
            public IProgressNotifier CreatePolicyViolationProgressNotifier(PolicyViolationProgressNotifierInitialState initialState) => new Notifier();
            public IProgressNotifier CreateProgressNotifier(int existingActionId, ProgressNotifierInitialState initialState) => new Notifier();
            public void NotifyJobFinished(int tenantId, ProgressJobTypeEnum type, string originUrl, IPointSecurityContext securityContext, ProgressActionStateEnum state = ProgressActionStateEnum.Completed) { }
        }

        private class NoTelemetry : IApplicationTelemetryService
        {
            public void TrackEvent(ApplicationTelemetryEvent @event) { }
            public void Flush() { }
        }

        /// <summary>
        /// Builds the handler on the given fakes and passes null for two dependencies.
        /// </summary>
        private static ExportQueueCommandHandler handler(FakeExportService exportService, RecordingBus bus)
        {
            return new ExportQueueCommandHandler(bus, exportService, null, null, new NoContexts(), new Notifiers(), new NoTelemetry());
        }

        /// <summary>
        /// The key holds spaces and a slash so that escaping shows in the returned command, and
        /// ReportOriginalData is set so that its clearing shows.
        /// </summary>
        private static QueuedReport report(Guid userId)
        {
            return new QueuedReport
            {
                ReportKey = "tenant 7/report a.xlsx",
                ReportName = "Report A",
                ExportType = ExportFormatTypeEnum.Excel,
                TenantId = 7,
                PointUser = new PointUser(userId) { UserName = "user" },
                ReportOriginalData = new object()
            };
        }

        [Fact]
        public async Task ExportedReportIsMarkedReadyAndItsEscapedKeyReturnedToTheApplicationQueue()
        {
            var userId = Guid.NewGuid();
            var exportService = new FakeExportService { Next = report(userId) };
            var bus = new RecordingBus();

            // The command names the same key, but the report handled is the one Next returns.
            await handler(exportService, bus).Handle(new ExportQueueCommand(7, "tenant 7/report a.xlsx", "Report A", 1));

            var ready = Assert.Single(exportService.MarkedReady);
            // The original report data is cleared before the report is marked ready.
            Assert.Null(ready.ReportOriginalData);
            var (command, queue) = Assert.Single(bus.Published);
            Assert.Equal(QueueNames.ApplicationQueue, queue);
            var returned = Assert.IsType<ExportQueueReturnCommand>(command);
            // EscapeDataString turns the key into tenant%207%2Freport%20a.xlsx, escaping both
            // spaces and the slash.
            Assert.Equal(Uri.EscapeDataString("tenant 7/report a.xlsx"), returned.ReportKey);
            Assert.Equal(7, returned.TenantId);
            // The requester id comes from the guid of the queued report's PointUser.
            Assert.Equal(userId, returned.RequestedById);
        }

        [Fact]
        public async Task FailedExportOrEmptyQueueReturnsNothing()
        {
            var bus = new RecordingBus();
            var failing = new FakeExportService { Next = report(Guid.NewGuid()), ExportFailure = new IOException("storage unreachable") };

            // The IOException from the export is absorbed, and Handle completes without throwing.
            await handler(failing, bus).Handle(new ExportQueueCommand(7, "tenant 7/report a.xlsx", "Report A", 1));
            // A fresh export service has no Next, so the handler finds an empty queue.
            await handler(new FakeExportService(), bus).Handle(new ExportQueueCommand(7, "tenant 7/report a.xlsx", "Report A", 1));

            Assert.Empty(failing.MarkedReady);
            // Both runs share the bus, so one empty list covers both handlers.
            Assert.Empty(bus.Published);
        }
    }
}

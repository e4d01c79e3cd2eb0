/*
 * Queues report exports in one bounded in-memory queue that every ExportService in the process
 * shares, and turns a queued report into a stored file. A consumer takes each item with
 * GetNextReportFromExportQueue and passes it to ExportWithProgress or ExportScheduled. Both run
 * the same pipeline. It builds a security context for the requesting user, resolves the filters
 * and marks them as an export, and generates the report. It then picks an Excel or PDF exporter by
 * format and report type, renders into memory and uploads the result under the report key.
 * GetExportedReportFromStorage and FileExists later read that same key in the same export folder.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.Classes;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Export;
using MivaVex.SecurityManager.Base.Interfaces.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Notifier.DTO.ExportActions;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Audit;
using MivaVex.SecurityManager.Business.Enums;
using MivaVex.SecurityManager.Business.Export;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Reports.ReportFactory;
using MivaVex.SecurityManager.Reports.Export.Excel;
using MivaVex.SecurityManager.Reports.Export.Excel.Implementations;
using MivaVex.SecurityManager.Reports.Export.PDF;
using MivaVex.SecurityManager.Reports.Export.PDF.Implementations;
using MivaVex.SecurityManager.Reports.Export.Utils;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Reports.Export
{
    public class ExportService : IExportService
    {
        private readonly IReportGenerationService _reportGenerationService;
        private readonly IReportFactory _reportFactory;
        private readonly IMapper _mapper;
        private readonly IAuditService _auditService;
        private readonly IPointSecurityContextFactory _pointSecurityContextFactory;
        private readonly ITenantService _tenantService;
        private readonly IGlobalOptionsService _globalOptionsService;
        private readonly IFileStorageRepository _fileStorageRepository;
        /// <summary>
        /// Capacity of the shared queue; once this many items are waiting, further adds time out
        /// and are reported as QueueFull.
        /// </summary>
        private static readonly int REPORT_EXPORT_QUEUE_ITEMS_MAX_COUNT = 1000;
        /// <summary>
        /// Both the add and the take wait this long. A take from an empty queue therefore returns
        /// after at most this delay instead of blocking the consumer.
        /// </summary>
        private readonly int REPORT_EXPORT_QUEUE_TIMEOUT = 5; // 5 milliseconds
        
        /// <summary>
        /// Static, so every instance enqueues into and takes from the same collection. The capacity
        /// bound is what makes TryAdd fail when the queue is full.
        /// </summary>
        public static BlockingCollection<QueuedReport> ExportQueueCollection { get; } = new BlockingCollection<QueuedReport>(REPORT_EXPORT_QUEUE_ITEMS_MAX_COUNT);

        public ExportService(IReportGenerationService reportGenerationService,
            IReportFactory reportFactory,
            IMapper mapper,
            IAuditService auditService,
            IPointSecurityContextFactory pointSecurityContextFactory,
            ITenantService tenantService,
            IGlobalOptionsService globalOptionsService,
            IFileStorageRepository fileStorageRepository)
        {
            _reportGenerationService = reportGenerationService;
            _reportFactory = reportFactory;
            _mapper = mapper;
            _auditService = auditService;
            _pointSecurityContextFactory = pointSecurityContextFactory;
            _tenantService = tenantService;
            _globalOptionsService = globalOptionsService;
            _fileStorageRepository = fileStorageRepository;
        }

        public ExportQueueStatusEnum EnqueueReportForExport(QueuedReport queuedReport)
        {
            try
            {
                // The duplicate check runs against a snapshot of the items still waiting. Once an
                // item has been taken, its key no longer counts and the same report can be queued
                // again.
                if (ExportQueueCollection.Any(t => t.ReportKey == queuedReport.ReportKey))
                {
                    return ExportQueueStatusEnum.AlreadyQueued;
                }
                
                // TryAdd returns false once the timeout has passed with the collection still at
                // capacity. For example, with 1000 items waiting, the 1001st request gets
                // QueueFull.
                if (!ExportQueueCollection.TryAdd(queuedReport, REPORT_EXPORT_QUEUE_TIMEOUT))
                {
                    return ExportQueueStatusEnum.QueueFull;
                }
                
                return ExportQueueStatusEnum.Queued;
            }
            catch (Exception e)
            {
                // The error is logged and rethrown, so the caller still sees the failure.
                LogManager.WriteException(e, $"Error while trying to add item to export queue");
                throw;
            }
        }
        
        public QueuedReport GetNextReportFromExportQueue()
        {
            try
            {
                var queuedReport = new QueuedReport();
                // When nothing arrives within the timeout, TryTake sets its out argument to null
                // and overwrites the instance created above, so the caller receives null.
                ExportQueueCollection.TryTake(out queuedReport, REPORT_EXPORT_QUEUE_TIMEOUT);

                return queuedReport;
            }
            catch (Exception e)
            {
                LogManager.WriteException(e, $"Fetching operation from export queue failed!");
                throw;
            }
        }

        /// <summary>
        /// Nothing is left to change here: the report left the in-memory queue when it was taken,
        /// and its file, stored under its key by the export, is what the download reads.
        /// </summary>
        public void SetQueuedReportAsReady(QueuedReport queuedReport)
        {
        }

        /// <summary>
        /// Reports only the start of the job before running the shared export. It returns the
        /// report key, which is also the name of the uploaded file.
        /// </summary>
        public async Task<string> ExportWithProgress(QueuedReport queuedReport, IProgressNotifier progressNotifier)
        {
            progressNotifier.OnJobStarted(new ExportJobDTO()
            {
                Type = queuedReport.ExportType,
                ReportName = queuedReport.ReportName
            });
            
            return (await export(queuedReport)).Item1;
        }

        /// <summary>
        /// Runs the same export without progress notification and returns only the report's state,
        /// not the storage key.
        /// </summary>
        public async Task<ReportStateEnum> ExportScheduled(QueuedReport queuedReport)
        {
            return (await export(queuedReport)).Item2;
        }

        /// <summary>
        /// Produces the file and returns both the key it was stored under and the generated
        /// report's state. Each public entry point picks one of the two.
        /// </summary>
        private async Task<(string, ReportStateEnum)> export(QueuedReport queuedReport)
        {
            try
            {
                // Filters and report data are resolved under the queued user's context, not under
                // the caller of this service.
                var tenantSecurityContext = _pointSecurityContextFactory.CreateSecurityContext(queuedReport.PointUser);

                var filters = await _reportGenerationService.GetReportFilters(queuedReport.FilterHash, queuedReport.QueryFilters, queuedReport.Filters, tenantSecurityContext, queuedReport.CancellationToken);
                // The export flag is added after the filters are resolved and before generation,
                // so the generated report sees that it is being exported.
                filters.AddFilterValue(BuiltinFilters.ExportModeFilter, new FilterValue<bool>(true));
                var report = await _reportGenerationService.GenerateReport(queuedReport.ReportType, filters, tenantSecurityContext, queuedReport.CancellationToken);
                var reportInfo = _reportFactory.GetRegisteredReportInfo(queuedReport.ReportType);

                var headerData = new ExportHeaderData(reportInfo.ReportName, reportInfo.ReportDescription, filters);
                // Bundles the rows, the column definitions, the state and the header for the
                // exporter chosen below.
                var exportDataSet = new ExportDataSet(queuedReport.ReportType, report.GetGeneratedReportData(), report.ReportColumnDefinitions, report.ReportState, reportInfo.ControlType, headerData, queuedReport.TenantId);

                IExportImplementation exportImplementation = null;
                
                // Any format other than Excel or PDF leaves the exporter null. That leads to the
                // ArgumentException below, which is logged and rethrown by the catch.
                switch (queuedReport.ExportType)
                {
                    case ExportFormatTypeEnum.Excel:
                        exportImplementation = getExcelExporter(exportDataSet);
                        break;
                    case ExportFormatTypeEnum.PDF:
                        exportImplementation = getPDFExporter(exportDataSet);
                        break;
                }
                
                if (exportImplementation == null)
                {
                    throw new ArgumentException("Export type is not defined");
                }
                
                // The whole file is rendered into memory first. The upload happens inside the
                // using block, so the stream is still open when it is read.
                using (var fileStream = new MemoryStream())
                {
                    exportImplementation.Export(fileStream);

                    await _fileStorageRepository.UploadFile(queuedReport.ReportKey, AppConstants.ExportFolderName, fileStream);
                }

                return (queuedReport.ReportKey, report.ReportState);
            }
            catch (Exception e)
            {
                LogManager.WriteException(e, $"Error while exporting report: {queuedReport.ReportName}");
                throw;
            }
        }

        /// <summary>
        /// Reads the Excel row cap from a global option and waits for it synchronously. It then
        /// maps the report type to its exporter. Several types share one exporter, and any unlisted
        /// type falls back to the generic ExportExcel.
        /// </summary>
        private IExportImplementation getExcelExporter(ExportDataSet data)
        {
            var maxRowCount = _globalOptionsService.GetOption_Integer(OptionIDEnum.MaxNumberOfRowsInReportExport).GetAwaiter().GetResult();
            
            switch (data.ReportType)
            {
                case ReportTypeEnum.AD_Hierarchy:
                    return new HierarchyReportExportExcel(data, _mapper, maxRowCount);
                case ReportTypeEnum.AD_UsersWithPrivilegedAccess:
                    return new UsersWithPrivilegedAccessExportExcel(data, _mapper, maxRowCount);
                case ReportTypeEnum.CompactPermissionMatrix:
                    return new CompactPermissionMatrixReportExportExcel(data, _mapper, maxRowCount);
                case ReportTypeEnum.AD_UniquePermissions:
                    return new UniquePermissionsExportExcel(data, maxRowCount);
                case ReportTypeEnum.AD_GroupHierarchy:
                case ReportTypeEnum.AD_ADGroupsHierarchy:
                    return new ShallowTreeReportExportExcel(data, maxRowCount);
                case ReportTypeEnum.UserAccessShallow:
                case ReportTypeEnum.UserAccessDeep:
                    return new UserAccessReportExportExcel(data, _mapper, maxRowCount);
                case ReportTypeEnum.Auditing_Sharepoint_Actions:
                case ReportTypeEnum.Auditing_Sharepoint_Logins:
                case ReportTypeEnum.Auditing_Sharepoint_FailedLogins:
                case ReportTypeEnum.Auditing_Sharepoint_GetWeb:
                case ReportTypeEnum.Auditing_Sharepoint_PointChanges:
                case ReportTypeEnum.Auditing_Sharepoint_SearchQueries:
                    return new AuditReportExportExcel(data, maxRowCount);
                case ReportTypeEnum.Teams_TeamsWithPrivateChannels:
                    return new TeamsWithPrivateChannelsExportExcel(data, maxRowCount);
                case ReportTypeEnum.PointUsers:
                case ReportTypeEnum.UnmappedPointUsers:
                    return new PointUsersExportExcel(data, maxRowCount);
                case ReportTypeEnum.Teams_SharedChannelOverview:
                    return new GroupAccessReportExportExcel(data, _mapper, maxRowCount);
                default:
                    return new ExportExcel(data, maxRowCount);
            }
        }

        /// <summary>
        /// PDF uses its own row-cap option, separate from Excel. AD_Hierarchy and
        /// CompactPermissionMatrix share the hierarchy layout, and unlisted types get the generic
        /// ExportPDF.
        /// </summary>
        private IExportImplementation getPDFExporter(ExportDataSet data)
        {
            var maxRowCount = _globalOptionsService.GetOption_Integer(OptionIDEnum.MaxNumberOfRowsInReportExportPdf).GetAwaiter().GetResult();
            
            switch (data.ReportType)
            {
                case ReportTypeEnum.AD_Hierarchy:
                case ReportTypeEnum.CompactPermissionMatrix:
                    return new HierarchyReportExportPDF(data, maxRowCount);
                case ReportTypeEnum.UserAccessShallow:
                case ReportTypeEnum.UserAccessDeep:
                    return new UserAccessReportExportPDF(data, maxRowCount);
                case ReportTypeEnum.Teams_TeamsWithPrivateChannels:
                    return new TeamsWithPrivateChannelsExportPDF(data, maxRowCount);
                default:
                    return new ExportPDF(data, maxRowCount);
            }
        }

        /// <summary>
        /// Reads from the same folder and key that export uploads to.
        /// </summary>
        public async Task<Stream> GetExportedReportFromStorage(string reportKey)
        {
            return await _fileStorageRepository.DownloadFile(reportKey, AppConstants.ExportFolderName);
        }
        
        /// <summary>
        /// Uses the same key and folder as the upload, so it reports true once export has stored
        /// that key.
        /// </summary>
        public Task<bool> FileExists(string reportKey)
        {
            return _fileStorageRepository.FileExists(reportKey, AppConstants.ExportFolderName);
        }
    }
}

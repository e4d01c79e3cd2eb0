/*
 * Builds reports and the filter sets they run with, and derives cache-style keys for exported
 * reports. Report generation is passed straight to a ReportGenerator that this class builds around
 * the same injected factory. Filters come from one of two places. If a filter hash is given, the
 * stored selection for that hash is loaded and query-string values are laid over it. Otherwise the
 * caller's dictionary is used as is. Either way the result is wrapped in a Filters object together
 * with the filter and global options services. Keys are a URI-escaped SHA-256 digest of the joined
 * input strings.
 */
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Reports;
using MivaVex.SecurityManager.Reports.ReportFactory;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Exceptions;
using MivaVex.SecurityManager.Business.Exceptions.MFALoad;
using MivaVex.SecurityManager.SPO.Graph.Exceptions;
using MivaVex.SecurityManager.SPO.Exceptions;
using MivaVex.SecurityManager.Base.Exceptions;
using System.Linq;
using System.Data.SqlClient;
using MivaVex.SecurityManager.Business.Exceptions.ReportGeneration;
using static MivaVex.SecurityManager.Business.FeatureUsage.ApplicationInsightsMonitor;
using MivaVex.Point.Voyager.Exceptions;


namespace MivaVex.SecurityManager.Reports.ReportGenerator
{
    public class ReportGenerationService : IReportGenerationService
    {
        private readonly ReportGenerator _generator;
        private readonly IReportFactory _reportFactory;
        private readonly IReportRepository _reportRepository;
        private readonly IFilterService _filterService;
        private readonly IGlobalOptionsService _globalOptionsService;

        public ReportGenerationService(
                                        IReportFactory reportFactory,
                                        IReportRepository reportRepository,
                                        IFilterService filterService,
                                        IGlobalOptionsService globalOptionsService)
        {
            _reportFactory = reportFactory;
            // The generator is built here rather than injected, so it always uses the same report
            // factory as this service.
            _generator = new ReportGenerator(_reportFactory);
            _reportRepository = reportRepository;
            _filterService = filterService;
            _globalOptionsService = globalOptionsService;
        }

        public Task<IReport> GenerateReport(
                                            ReportTypeEnum reportType,
                                            IFilters filters,
                                            IPointSecurityContext securityContext,
                                            CancellationToken cancellationToken)
            => _generator.GenerateReport(reportType, filters, securityContext, cancellationToken);

        public async Task<IFilters> GetReportFilters(
                                                        string filterHash,
                                                        Dictionary<Guid, FilterSelection> queryFilters,
                                                        Dictionary<Guid, FilterSelection> filters,
                                                        IPointSecurityContext securityContext,
                                                        CancellationToken cancellationToken)
        {
            // When a hash is present, the `filters` argument is ignored entirely and only the
            // stored selection plus `queryFilters` are used.
            if (!string.IsNullOrEmpty(filterHash))
            {
                var filterHashManager = new FilterHashManager(_reportRepository);
                // The hash is URL-decoded before lookup, so callers can pass the value exactly as
                // it appeared in a URL.
                var existingFilters = await filterHashManager.GetFilterSelectionByHash(System.Web.HttpUtility.UrlDecode(filterHash));

                if (queryFilters?.Any() == true)
                {
                    foreach (var filter in queryFilters)
                    {
                        // The indexer assignment means query values replace stored entries with
                        // the same key and add new ones. Stored entries with other keys stay as
                        // they were.
                        existingFilters[filter.Key] = filter.Value;
                    }
                }

                return new Filters(_filterService, _globalOptionsService, existingFilters, securityContext, cancellationToken);
            }

            return new Filters(_filterService, _globalOptionsService, filters, securityContext, cancellationToken);
        }

        public string GenerateReportKey(string userName, string filterHash, string exportType, string reportName)
        {
            // The parts are joined with no separator, so the key depends only on the combined text
            // and not on where each part ends.
            var keyString = userName + filterHash + exportType + reportName;
            // The digest is escaped so it can be placed in a URI component without further
            // encoding.
            return Uri.EscapeDataString(CryptographyUtils.CalculateSha256Hash(keyString));
        }
    }
}

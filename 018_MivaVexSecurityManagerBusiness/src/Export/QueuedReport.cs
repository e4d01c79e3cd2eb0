using System;
using System.Collections.Generic;
using System.Threading;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Business.RoleBasedSecurity;

namespace MivaVex.SecurityManager.Business.Export
{
    /// <summary>
    /// A report waiting to be exported: which report, in which format and with which filters, for
    /// which user of which tenant, and the key its exported file is stored under.
    /// </summary>
    public class QueuedReport
    {
        public string ReportKey { get; set; }

        public string ReportName { get; set; }

        public ReportTypeEnum ReportType { get; set; }

        public ExportFormatTypeEnum ExportType { get; set; }

        public int TenantId { get; set; }

        public PointUser PointUser { get; set; }

        public string FilterHash { get; set; }

        public Dictionary<Guid, FilterSelection> QueryFilters { get; set; }

        public Dictionary<Guid, FilterSelection> Filters { get; set; }

        /// <summary>
        /// The report's data as collected for the export, dropped once the file is stored.
        /// </summary>
        public object ReportOriginalData { get; set; }

        public CancellationToken CancellationToken { get; set; }
    }
}

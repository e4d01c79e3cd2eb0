/*
 * Registers the synchronization log report on ReportBase with only the tenant repository. Loading
 * it yields a completed task that holds null rather than a collection, so callers of the load get
 * no rows from this class.
 */
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Base.Filters;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Exceptions.Generic;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.UnifiedGroup;
using MivaVex.SecurityManager.Business.Utilities;
using System.Collections.Generic;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;

namespace MivaVex.SecurityManager.Reports.Log
{
    [ReportDescriptor(ReportTypeEnum.SyncStatus, "Synchronization Log", "")]
    public class SyncStatusReport : ReportBase<object, IEnumerable<object>>
    {
        public SyncStatusReport(ITenantRepository tenantRepository) : base(tenantRepository)
        {
        }

        /// <summary>
        /// The report loads no data of its own, so it has none to show once loaded.
        /// </summary>
        protected override Task<IEnumerable<object>> loadDataInternal()
        {
            // Task.FromResult completes at once without an async state machine; the result is
            // null, not an empty sequence, so consumers must handle null.
            return Task.FromResult<IEnumerable<object>>(null);
        }
    }
}

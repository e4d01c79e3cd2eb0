using System;
using System.Collections.Generic;
using MivaVex.SecurityManager.Business.Audit.Model;

namespace MivaVex.SecurityManager.Business.Alerts.Interfaces
{
    /// <summary>
    /// Runs the enabled alerts of one tenant against an audit batch.
    /// </summary>
    public interface IAlertExecutor
    {
        void Execute(Guid auditBatchGuid, IReadOnlyList<AuditBlobExportData> commitExportData);
    }
}

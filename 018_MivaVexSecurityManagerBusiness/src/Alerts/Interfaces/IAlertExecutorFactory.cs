using System;

namespace MivaVex.SecurityManager.Business.Alerts.Interfaces
{
    /// <summary>
    /// Creates one <see cref="IAlertExecutor"/> per tenant.
    /// </summary>
    public interface IAlertExecutorFactory
    {
        IAlertExecutor CreateNewAlertExecutor(int tenantId, Guid tenantGuid);
    }
}

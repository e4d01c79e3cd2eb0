using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Alerts;
using MivaVex.SecurityManager.Business.Alerts.Utils;

namespace MivaVex.SecurityManager.Business.Alerts.Interfaces
{
    /// <summary>
    /// Throttles triggered alerts and queues their mails.
    /// </summary>
    public interface IAlertMailManager
    {
        Task TryToSendAlertMails(int tenantId, List<TriggeredAlertMailInfo> triggeredAlerts);

        Task<List<TriggeredAlerts>> TrimAlertsThatAreThrottled(List<TriggeredAlerts> triggeredAlerts);

        Task<List<TriggeredAlertMailInfo>> CreateAlertMailInfos(Guid tenantGuid, List<TriggeredAlerts> triggeredAlerts,
            IEnumerable<NewAlertHistoryResultEntry> newAlertHistoryEntries);
    }
}

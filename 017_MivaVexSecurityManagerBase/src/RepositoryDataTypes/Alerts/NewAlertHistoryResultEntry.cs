/*
 * Pairs an alert instance id with the GUID of its new history record.
 */
using System;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Alerts
{
    public class NewAlertHistoryResultEntry
    {
        public int AlertInstanceId { get; set; }

        public Guid AlertHistoryId { get; set; }
    }
}

/*
 * Data row for a triggered alert: instance id, history GUID, type, scope, trigger time in UTC and
 * resource name.
 */
using MivaVex.SecurityManager.Base.Enums.Alerts;
using System;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Alerts
{
    public class ActiveAlertEntry
    {
        public int AlertInstanceId { get; set; }

        public Guid AlertInstanceHistoryId { get; set; }

        public AlertTypeEnum Type { get; set; }

        public AlertScopeEnum Scope { get; set; }

        public DateTime TriggeredOnUTC { get; set; }

        public string ResourceName { get; set; }
    }
}

using System.Collections.Generic;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;

namespace MivaVex.SecurityManager.Base.Alerts
{
    public class AlertInstanceExecutionCountResult
    {
        private readonly Dictionary<int, int> _executedAlertCountsByAlertId = new Dictionary<int, int>();

        /// <summary>
        /// If an alert id appears more than once, the last entry wins; counts are not added.
        /// </summary>
        public AlertInstanceExecutionCountResult(IEnumerable<AlertInstanceExecutions> alertExecutions)
        {
            foreach (var alertExecution in alertExecutions)
            {
                _executedAlertCountsByAlertId[alertExecution.AlertInstanceId] = alertExecution.NumberOfMailsSent;
            }
        }

        /// <summary>
        /// Returns the number of times the alert has been executed and the alert mail email sent
        /// Will not catch if the Alert has been triggered and email not sent
        /// </summary>
        public int GetNumberOfTimesAlertMailWasSent(int alertId)
        {
            // Alerts with no execution record count as zero mails sent.
            if (!_executedAlertCountsByAlertId.ContainsKey(alertId))
            {
                return 0;
            }

            return _executedAlertCountsByAlertId[alertId];
        }
    }
}

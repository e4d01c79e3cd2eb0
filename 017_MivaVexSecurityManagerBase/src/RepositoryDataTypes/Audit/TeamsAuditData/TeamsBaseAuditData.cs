/*
 * Base of the Teams audit records: team id and name, ClientIp as the filter IP, and the root of
 * the CreateActionText override chain.
 */
using MivaVex.SecurityManager.Base.Alerts;
using MivaVex.SecurityManager.Base.Alerts.Filters.Filterables;
using System;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit.TeamsAuditData
{
    public class TeamsBaseAuditData : AuditData, IIpRangeFilterable
    {
        public string TeamGuid { get; set; }

        public string TeamName { get; set; }

        /// <summary>
        /// The IP for range filtering is always ClientIp, as for SharePoint entries.
        /// </summary>
        public string IpAddress => ClientIp;

        /// <summary>
        /// Overrides test their own operations first and call base last, so this method is the
        /// final fallback. It handles team creation and deletion; for anything else it throws
        /// ArgumentNullException with RealOperationName in the message.
        /// </summary>
        public virtual string CreateActionText()
        {
            if (IsOperation(AlertAuditDefinitions.TeamCreated))
            {
                return "Created team " + TeamName;
            }
            if (IsOperation(AlertAuditDefinitions.TeamDeleted))
            {
                return "Deleted team " + TeamName;
            }
            else
            {
                throw new ArgumentNullException("Action text is not defined for " + RealOperationName + ".");
            }
        }
    }
}

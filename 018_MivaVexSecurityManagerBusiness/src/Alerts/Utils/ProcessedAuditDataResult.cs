/*
 * Holds what an alert found in the audit data: a hit count, the query to store with the history,
 * and the matching rows. HasResults is true only for a positive count.
 */
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit.Cosmos;
using MivaVex.SecurityManager.Business.Audit.Query.Model;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Business.Alerts.Utils
{
    public class ProcessedAuditDataResult
    {
        public int NumberOfHits { get; private set; }
        public AlertHistoryQueryable AuditQuery { get; private set; }

        public bool HasResults { get { return this.NumberOfHits > 0; } }

        public List<AuditData> AuditData { get; private set; }

        private ProcessedAuditDataResult()
        {

        }
        /// <summary>
        /// A new instance on each read, with 0 hits and a null query and rows.
        /// </summary>
        public static ProcessedAuditDataResult EmptyResult
        {
            get
            {
                return new ProcessedAuditDataResult();
            }
        }

        public ProcessedAuditDataResult(int numberOfHits, AlertHistoryQueryable auditQuery, List<AuditData> auditData)
        {
            NumberOfHits = numberOfHits;
            AuditQuery = auditQuery;
            AuditData = auditData;
        }
    }
}

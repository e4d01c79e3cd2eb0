/*
 * Contract every alert type implements so callers can handle them alike; CreateAuditQuery and
 * ProcessAuditData take the same IAlertContext, and ProcessAuditData also receives Cosmos query
 * result entries together with an IAuditDataMapper.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.DTO.Alerts;
using MivaVex.SecurityManager.Base.Interfaces.Audit;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit.Cosmos;
using MivaVex.SecurityManager.Business.Alerts.AlertDetails;
using MivaVex.SecurityManager.Business.Alerts.Attributes;
using MivaVex.SecurityManager.Business.Alerts.Utils;
using MivaVex.SecurityManager.Business.Audit.Query.Model;

namespace MivaVex.SecurityManager.Business.Alerts.Interfaces
{
    /// <summary>
    /// One alert type: builds its audit query, processes the results and describes what it found.
    /// </summary>
    public interface IAlert
    {
        AlertInstanceDTO AlertInstance { get; }

        BaseQueryableProperties CreateAuditQuery(IAlertContext alertContext);

        ProcessedAuditDataResult ProcessAuditData(List<CosmosAuditLogQueryResultEntry> searchResults,
            IAuditDataMapper auditDataMapper, IAlertContext alertContext);

        /// <summary>
        /// Takes no arguments, so an implementation can only draw details from state it holds, such
        /// as what earlier calls stored.
        /// </summary>
        IEnumerable<AlertDetailsDataBase> GenerateAlertDetails();

        AlertInfoAttribute GetAlertInfo();
    }
}

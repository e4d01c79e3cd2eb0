/*
 * Contract for alert history: entries for a tenant within a UTC start and end time, seen through
 * the caller's security context, and the details of one entry by its Guid.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.DTO.Alerts;
using MivaVex.SecurityManager.Base.DTO.Alerts.History;
using MivaVex.SecurityManager.Base.Interfaces;

namespace MivaVex.SecurityManager.Business.Services.Contracts
{
    public interface IAlertHistoryService
    {
        Task<IEnumerable<AlertHistoryDTO>> GetAlertsHistory(int tenantId, DateTime startTimeUTC, DateTime endTimeUTC, IPointSecurityContext pointSecurityContext);
        Task<AlertHistoryDetailsDTO> GetAlertHistoryDetails(Guid alertHistoryId);
    }
}

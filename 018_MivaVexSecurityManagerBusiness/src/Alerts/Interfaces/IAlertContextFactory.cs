using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.DTO.Alerts;

namespace MivaVex.SecurityManager.Business.Alerts.Interfaces
{
    /// <summary>
    /// Creates an instance of <see cref="IAlertContext"/>
    /// </summary>
    public interface IAlertContextFactory
    {
        Task<IAlertContext> CreateAlertContext(int tenantId, List<AlertInstanceDTO> alertInstanceDtos);

        Task<IAlertContext> CreateAlertContext(Guid tenantGuid, int tenantId, List<AlertInstanceDTO> alertInstanceDtos);
    }
}

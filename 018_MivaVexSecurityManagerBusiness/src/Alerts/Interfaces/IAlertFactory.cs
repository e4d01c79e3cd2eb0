using MivaVex.SecurityManager.Base.DTO.Alerts;
using MivaVex.SecurityManager.Base.Enums.Alerts;

namespace MivaVex.SecurityManager.Business.Alerts.Interfaces
{
    /// <summary>
    /// Creates alerts by their type and lists the registered alert types.
    /// </summary>
    public interface IAlertFactory
    {
        IAlert CreateAlert(AlertTypeEnum alertType, AlertInstanceDTO alertInstance);

        RegisteredAlertsDTO GetAllAlertTypes();
    }
}

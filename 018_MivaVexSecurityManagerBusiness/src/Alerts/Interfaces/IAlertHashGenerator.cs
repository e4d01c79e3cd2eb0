using MivaVex.SecurityManager.Base.Enums.Alerts;

namespace MivaVex.SecurityManager.Business.Alerts.Interfaces
{
    /// <summary>
    /// Makes the key that tells alert instances of the same kind and target apart.
    /// </summary>
    public interface IAlertHashGenerator
    {
        string GenerateHashKey(AlertTypeEnum alertType, AlertScopeEnum alertScope);
    }
}

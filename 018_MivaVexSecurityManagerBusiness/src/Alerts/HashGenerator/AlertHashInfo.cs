/*
 * Holds the tenant id, set at construction, that every hash generator includes.
 */
namespace MivaVex.SecurityManager.Business.Alerts.HashGenerator
{
    public class AlertHashInfo
    {
        public int TenantId { get; private set; }

        public AlertHashInfo(int tenantId)
        {
            TenantId = tenantId;
        }
    }
}

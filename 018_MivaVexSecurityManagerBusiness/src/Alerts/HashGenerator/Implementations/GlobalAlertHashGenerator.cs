/*
 * Builds the tenant-wide hash input from tenant id, scope and type. The "$" before the type is
 * literal text in the output, so changing it changes every generated key.
 */
using MivaVex.SecurityManager.Base.Enums.Alerts;

namespace MivaVex.SecurityManager.Business.Alerts.HashGenerator.Implementations
{
    public class GlobalAlertHashGenerator : AlertHashGeneratorBase<AlertHashInfo>
    {
        public GlobalAlertHashGenerator(AlertHashInfo info) : base(info)
        {
        }

        protected override string generateHashInput(AlertTypeEnum alertType, AlertScopeEnum alertScope)
        {
            return $"global/{hashInfo.TenantId}/{alertScope}/${alertType}";
        }
    }
}

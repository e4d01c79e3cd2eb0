/*
 * Builds site-level hash input from tenant id, scope, type and site id; SiteAlertHashInfo adds the
 * site id to the tenant-only info.
 */
using MivaVex.SecurityManager.Base.Enums.Alerts;

namespace MivaVex.SecurityManager.Business.Alerts.HashGenerator.Implementations
{
    public class SiteAlertHashGenerator : AlertHashGeneratorBase<SiteAlertHashInfo>
    {
        public SiteAlertHashGenerator(SiteAlertHashInfo info) : base(info)
        {
        }

        protected override string generateHashInput(AlertTypeEnum alertType, AlertScopeEnum alertScope)
        {
            // The "$" signs before type and site id are literal characters in the hashed string;
            // removing them changes every site key.
            return $"site/{hashInfo.TenantId}/{alertScope}/${alertType}/${hashInfo.SiteId}";
        }
    }

    public class SiteAlertHashInfo : AlertHashInfo
    {
        public int SiteId { get; private set; }

        public SiteAlertHashInfo(int tenantId, int siteId) : base(tenantId)
        {
            SiteId = siteId;
        }
    }
}

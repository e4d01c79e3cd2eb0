/*
 * Builds hash input for alerts on a single SharePoint object from tenant, scope, type, site id and
 * object id. SpObjectAlertHashInfo extends the site info with the object id.
 */
using MivaVex.SecurityManager.Base.Enums.Alerts;

namespace MivaVex.SecurityManager.Business.Alerts.HashGenerator.Implementations
{
    public class SpObjectHashGenerator : AlertHashGeneratorBase<SpObjectAlertHashInfo>
    {
        public SpObjectHashGenerator(SpObjectAlertHashInfo info) : base(info)
        {
        }

        protected override string generateHashInput(AlertTypeEnum alertType, AlertScopeEnum alertScope)
        {
            // The "$" prefixes are literal text and form part of the key.
            return $"spobject/{hashInfo.TenantId}/{alertScope}/${alertType}/${hashInfo.SiteId}/${hashInfo.SpObjectId}";
        }
    }

    public class SpObjectAlertHashInfo : SiteAlertHashInfo
    {
        public int SpObjectId { get; private set; }

        public SpObjectAlertHashInfo(int tenantId, int siteId, int spObjectId) : base(tenantId, siteId)
        {
            SpObjectId = spObjectId;
        }
    }
}

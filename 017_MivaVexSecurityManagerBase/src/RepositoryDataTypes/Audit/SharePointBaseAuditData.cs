/*
 * Common SharePoint audit fields: site, web, list and item ids, correlation id and event data. The
 * inherited ClientIp is returned as IpAddress for IP range filtering.
 */
using MivaVex.SecurityManager.Base.Alerts.Filters.Filterables;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit
{
    public class SharePointBaseAuditData : AuditData, IIpRangeFilterable
    {
        public string CorrelationId { get; set; }
        public string ItemType { get; set; }
        public string Site { get; set; }

        public string WebId { get; set; }
        public string ListId { get; set; }
        public string ListItemUniqueId { get; set; }
        public string EventData { get; set; }

        public string IpAddress => ClientIp;
    }
}

/*
 * Settable site fields. Sharing capability, the last activity dates for each service, the
 * keep-until date and the object id are nullable. Database id, site type and state always hold a
 * value.
 */
using System;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.SPO;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Site
{
    public interface IFilterableTargetSiteInfo
    {
        ExternalSharingCapabilityEnum? ExternalSharingCapability { get; set; }

        DateTime? SharePointLastActivity { get; set; }

        DateTime? ExchangeLastActivity { get; set; }

        DateTime? YammerLastActivity { get; set; }

        DateTime? TeamsLastActivity { get; set; }

        DateTime? KeepUntilDate { get; set; }
        int? SharePointObjectID { get; set; }
        int DatabaseId { get; set; }
        SiteTypeEnum SiteType { get; set; }
        SiteStateEnum State { get; set; }
    }
}

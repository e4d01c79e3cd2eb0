/*
 * Carries the activity, state and sharing fields of a site for inactive-content filtering, and
 * exposes them through IFilterableTargetSiteInfo.
 */
using System;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.SPO;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Site
{
    /// <summary>
    ///     Type for the site being used for the inactive data. Just to fill the minimum necessary fields.
    /// </summary>
    public class InactiveContentSiteInfo : IFilterableTargetSiteInfo
    {
        public int TenantId { get; set; }
        public int SiteId { get; set; }
        public SiteTypeEnum SiteType { get; set; }
        public SiteStateEnum State { get; set; }
        public int? SharePointObjectId { get; set; }
        public DateTime? SharePointLastActivity { get; set; }
        public DateTime? ExchangeLastActivity { get; set; }
        public DateTime? YammerLastActivity { get; set; }
        public DateTime? TeamsLastActivity { get; set; }
        public DateTime? KeepUntilDate { get; set; }
        public ExternalSharingCapabilityEnum? ExternalSharingCapability { get; set; }


        #region IFilterableTargetSiteInfo implementation

        /// <summary>
        /// Explicit implementation: the interface's SharePointObjectID reads and writes
        /// SharePointObjectId, so both names share one value, and this name is reachable only
        /// through the interface.
        /// </summary>
        int? IFilterableTargetSiteInfo.SharePointObjectID
        {
            get => SharePointObjectId;
            set => SharePointObjectId = value;
        }

        /// <summary>
        /// The interface's DatabaseId is an alias for SiteId; setting either one changes the other.
        /// </summary>
        int IFilterableTargetSiteInfo.DatabaseId
        {
            get => SiteId;
            set => SiteId = value;
        }

        #endregion
    }
}

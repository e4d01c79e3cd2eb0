/*
 * Carries one connected site collection row between the database and the worker;
 * readConnectedSiteCollections fills it from query results, and the merge procedures receive it as
 * table rows through CopyToTable.
 */
using System;

namespace MivaVex.SecurityManager.AutoDiscoverWorker.Model
{
    public class ConnectedSiteCollectionEntry
    {
        /// <summary>
        /// Sets only TenantID; every other property keeps its default.
        /// </summary>
        public ConnectedSiteCollectionEntry(int tenantId) : this()
        {
            this.TenantID = tenantId;
        }

        public ConnectedSiteCollectionEntry() { }

        #region db properties

        public int TenantID { get; set; }
        public string Url { get; set; }
        /// <summary>
        /// Nullable so an entry built in code can exist without a database ID; rows read back
        /// always have one.
        /// </summary>
        public int? Id { get; set; }
        public Guid? SiteGuid { get; set; }
        public string Name { get; set; }
        public int State { get; set; }
        public DateTime? CreatedOn { get; set; }
        public DateTime? DeletedOn { get; set; }
        public long? StorageWarningThresholdMB { get; set; }
        public long? StorageMaxThresholdMB { get; set; }
        public string SiteOwnerPrincipalID { get; set; }
        public string Template { get; set; }
        public int? ExternalSharingCapability { get; set; }
        /// <summary>
        /// Defaults to SiteTypeEnum.ClassicSite when read from a row whose Type column is
        /// null.
        /// </summary>
        public int Type { get; set; }

        #endregion db table field properties
    }
}

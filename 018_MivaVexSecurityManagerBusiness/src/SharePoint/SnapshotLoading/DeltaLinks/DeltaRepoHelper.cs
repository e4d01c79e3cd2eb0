using System;

namespace MivaVex.SecurityManager.Business.SharePoint.SnapshotLoading.DeltaLinks
{
    /// <summary>
    /// Values are explicit; keep them fixed, since they are stored per tenant.
    /// </summary>
    public enum DeltaLinkTypeEnum
    {
        HardDeletedUsers = 0,
        HardDeletedSecurityGroups = 1,
        // The delta links the auto discover worker (groups) and the users worker (directory
        // objects) store.
        Groups = 2,
        DirectoryObjects = 3,
    }

    

    /// <summary>
    /// A stored delta link, one per tenant and link type.
    /// </summary>
    public interface IDeltaLink
    {
        int TenantID { get; set; }
        DeltaLinkTypeEnum DeltaLinkType { get; set; }
        string DeltaLink { get; set; }
        DateTime CreatedOn { get; set; }
    }

    public interface IDeltaRepoHelper
    {
        IDeltaLink GetDeltaLink(int tenantId, DeltaLinkTypeEnum deltaLinkType);
        /// <summary>
        /// Inserts the link when none exists for its tenant and type, otherwise updates it.
        /// </summary>
        void InsertOrUpdateDataLink(IDeltaLink deltaLink);
    }
}

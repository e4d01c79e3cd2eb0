/*
 * Holds static sets of audit operation names plus a publisher identifier string. Every set is
 * built with StringComparer.OrdinalIgnoreCase, so a membership test such as Contains matches names
 * regardless of casing; for example, "pageviewed" matches PageViewed.
 */
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Business.Audit
{
    /// <summary>
    /// All members are static fields, initialized when the type is first used, and each set can be
    /// queried without an instance.
    /// </summary>
    public static class ManagementConfigurationSettings
    {
        //only used for control by vendors (Microsoft)
        //to identify traffic coming from Management Audit population (is blocked in SP endpoint)
        public static string PublisherIdentifier = "00000000-0000-0000-0000-000000000000";

        //static sets of operation names for calculating sitehits correctly
        public static HashSet<string> OperationNamesCalculateSiteHits = new HashSet<string>(new List<string>()
            {
                "PageViewed", "FileAccessed", "FileUploaded", "FileSyncUploadedFull", "FileSyncUploadedPartial",
                "FileDownloaded", "FileSyncDownloadedFull", "FileSyncDownloadedPartial"
            },
            System.StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// All four sync names here also appear in OperationNamesCalculateSiteHits, so one name can
        /// match both sets, and a caller checking both gets two positive answers for these four
        /// names.
        /// </summary>
        public static HashSet<string> OperationNamesOneDriveSync = new HashSet<string>(new List<string>()
            {
                "FileSyncUploadedFull", "FileSyncUploadedPartial", "FileSyncDownloadedFull", "FileSyncDownloadedPartial"
            },
            System.StringComparer.OrdinalIgnoreCase);


        /// <summary>
        /// Covers file, folder, list, list item, group, permission, access request, link and
        /// sharing operations. FileUploaded also appears in OperationNamesCalculateSiteHits.
        /// Lookups ignore case even though the entries are written in Pascal casing, so
        /// "filedeleted" and "FILEDELETED" both match FileDeleted.
        /// </summary>
        public static HashSet<string> OperationNamesToTriggerSync = new HashSet<string>(new List<string>()
            {
                "FileDeleted",
                "FileModified",
                "FileMoved",
                "FileRenamed",
                "FileCopied",
                "FileRestored",
                "FileUploaded",
                "FolderCopied",
                "FolderCreated",
                "FolderDeleted",
                "FolderModified",
                "FolderMoved",
                "FolderRenamed",
                "FolderRestored",
                "ListCreated",
                "ListUpdated",
                "ListDeleted",
                "ListItemCreated",
                "ListItemUpdated",
                "ListItemDeleted",
                "ListItemRecycled",
                "GroupAdded",
                "GroupRemoved",
                "GroupUpdated",
                "AddedToGroup",
                "RemovedFromGroup",
                "PermissionLevelAdded",
                "PermissionLevelModified",
                "PermissionLevelRemoved",
                "SharingInheritanceBroken",
                "SharingInheritanceReset",
                "PermissionLevelsInheritanceBroken",
                "RemovedFromSiteCollection",
                "SiteCollectionAdminAdded",
                "SiteCollectionAdminRemoved",
                "SitePermissionsModified",
                "AccessRequestAccepted",
                "AccessRequestCreated",
                "AccessRequestRejected",
                "AccessRequestUpdated",
                "AccessRequestApproved",
                "AnonymousLinkCreated",
                "AnonymousLinkUpdated",
                "AnonymousLinkRemoved",
                "CompanyLinkCreated",
                "CompanyLinkRemoved",
                "RemovedFromSecureLink",
                "AddedToSecureLink",
                "SecureLinkDeleted",
                "SharingInvitationAccepted",
                "SharingInvitationBlocked",
                "SharingInvitationCreated",
                "SharingInvitationRevoked",
                "SharingInvitationUpdated",
                "SecureLinkCreated",
                "SharingSet",
                "SharingRevoked"
            },
            System.StringComparer.OrdinalIgnoreCase);
    }
}

/*
 * Holds a SharePoint Online tenant's quota, site-creation and sharing settings as plain
 * properties, with no logic. Because the class is internal, only its own assembly can use it.
 * Strings stay null, and numbers and flags stay zero or false, until they are set, so an unset
 * value cannot be told apart from a tenant value of 0 or false.
 */
namespace MivaVex.SecurityManager.SPO.Data
{
    internal class SharePointOnlineTenant
    {
        public double ResourceQuota { get; set; }
        public double ResourceQuotaAllocated { get; set; }
        public long StorageQuota { get; set; }
        public long StorageQuotaAllocated { get; set; }
        public bool ExternalServicesEnabled { get; set; }
        public string CompatibilityRange { get; set; }
        public string NoAccessRedirectUrl { get; set; }
        public string RootSiteUrl { get; set; }
        public string SharingCapability { get; set; }
        public string StartASiteFormUrl { get; set; }
        public bool DisplayStartASiteOption { get; set; }
        public string SharingDomainRestrictionMode { get; set; }
        public string SharingAllowedDomainList { get; set; }
        public string SharingBlockedDomainList { get; set; }
        public int RequireAnonymousLinksExpireInDays { get; set; }
        public string FileAnonymousLinkType { get; set; }
        public string FolderAnonymousLinkType { get; set; }
        public bool RequireAcceptingAccountMatchInvitedAccount { get; set; }
        public bool NotifyOwnersWhenInvitationsAccepted { get; set; }
        public bool NotifyOwnersWhenItemsReshared { get; set; }
        public bool PreventExternalUsersFromResharing { get; set; }
        public bool OwnerAnonymousNotification { get; set; }
        public string DefaultSharingLinkType { get; set; }
    }
}

/*
 * Carries a permission level's title, its site ID and whether it is used.
 */
namespace MivaVex.SecurityManager.Business.SharePoint.SnapshotLoading.Permissions
{
    public class PermissionLevelUsageInfo
    {
        public string Title { get; set; }
        public int SiteID { get; set; }
        public bool IsUsed { get; set; }
    }
}

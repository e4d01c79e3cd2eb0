/*
 * Values run from 0 to 2, and Primary is the default.
 */
namespace MivaVex.SecurityManager.Business.SharePoint.SnapshotLoading
{
    public enum SiteAdminTypeEnum
    {
        Primary,
        Secondary,
        AdminGroupMember
    }
}

/*
 * Group actions Create, Delete and Rename, numbered implicitly 0–2 in declaration order.
 */
namespace MivaVex.SecurityManager.Business.Governance.PermissionManagement.GroupManagement
{
    public enum GroupManagementActionEnum
    {
        Create,
        Delete,
        Rename
    }
}

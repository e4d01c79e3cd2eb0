/*
 * Carries a permission-management action: its type and, for each principal, the role IDs to apply
 * and the SharePoint object they concern.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.Enums.UserActions;
using MivaVex.SecurityManager.Base.Interfaces.Permissions;
using MivaVex.SecurityManager.Base.Notifier.DTO;

namespace MivaVex.SecurityManager.Business.Services.Models
{
    [MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute.TypeScript]
    public class ManagePrincipalPermissionsDTO : BaseActionDTO
    {
        public List<PrincipalPermissionRolesInfo> RolePermissionInfo { get; set; }

        public ManageUserPermissionsActionEnum ActionType { get; set; }
    }

    /// <summary>
    /// Identifies a principal by Name and DatabaseId, and lists its permission role IDs for one
    /// SharePoint object ID.
    /// </summary>
    public class PrincipalPermissionRolesInfo : IPrincipalPermissionRolesInfo
    {
        public string Name { get; set; }
        public int DatabaseId { get; set; }
        public List<int> PermissionRoleIDs { get; set; }
        public int SharePointObjectId { get; set; }
    }
}

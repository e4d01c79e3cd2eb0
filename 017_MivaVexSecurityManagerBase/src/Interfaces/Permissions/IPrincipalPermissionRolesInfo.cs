/*
 * Principal entry with a name, a database id, the ids of its permission roles and one SharePoint
 * object id, all settable.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Base.Interfaces.Permissions
{
    [TypeScript]
    public interface IPrincipalPermissionRolesInfo
    {
        string Name { get; set; }
        int DatabaseId { get; set; }
        List<int> PermissionRoleIDs { get; set; }
        int SharePointObjectId { get; set; }
    }
}

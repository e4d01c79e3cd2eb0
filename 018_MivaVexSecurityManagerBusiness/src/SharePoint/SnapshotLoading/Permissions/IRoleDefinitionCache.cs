/*
 * Takes a role definition found on a web and returns a role definition of the same type.
 */
using MivaVex.SecurityManager.SPO.Model;

namespace MivaVex.SecurityManager.Business.SharePoint.SnapshotLoading.Permissions
{
    public interface IRoleDefinitionCache
    {
        SPDocKitRoleDefinition EnsureRoleDefinition(SPDocKitRoleDefinition roleDefinition, ClientWeb currentWeb);
    }
}

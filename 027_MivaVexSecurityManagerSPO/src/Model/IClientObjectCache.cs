/*
 * Internal lookups by integer ID returning cached role definitions, users, groups and principals.
 */
using Microsoft.SharePoint.Client;
using MivaVex.SecurityManager.Base.Model;

namespace MivaVex.SecurityManager.SPO.Model
{
    interface IClientObjectCache
    {
        RoleDefinition GetRoleDefinitionFromCache(int id);

        ClientUser GetUserFromCacheById(int id);
        ClientGroup GetGroupFromCacheById(int id);
        ClientPrincipal GetPrincipalFromCacheById(int id);
    }
}

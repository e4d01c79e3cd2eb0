/*
 * Request that removes users, given by database id, from one PointRBSDefaultRolesEnum role;
 * inherits BaseActionDTO.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Notifier.DTO;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO
{
    [TypeScript]
    public class RemoveAccessFromPointRoleDTO: BaseActionDTO
    {
        public List<int> UsersToLoseAccessDatabaseIds { get; set; }
        public PointRBSDefaultRolesEnum Role { get; set; }
    }
}

/*
 * Request that assigns people-picker users to one role from PointRBSDefaultRolesEnum; it inherits
 * the shared fields of BaseActionDTO and carries the TypeScript attribute.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.DTO.Principal;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Notifier.DTO;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO
{
    [TypeScript]
    public class AssignUsersToPointRoleDTO: BaseActionDTO
    {
        public List<PeoplePickerPrincipalDTO> Users { get; set; }
        public PointRBSDefaultRolesEnum Role { get; set; }
    }
}

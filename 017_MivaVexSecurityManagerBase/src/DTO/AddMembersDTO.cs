/*
 * Request for adding members that inherits BaseActionDTO: users as people-picker principals,
 * groups as integer ids, and an AddOwners flag.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.DTO.Principal;
using MivaVex.SecurityManager.Base.Notifier.DTO;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO
{
    [TypeScript]
    public class AddMembersDTO: BaseActionDTO
    {
        public List<PeoplePickerPrincipalDTO> Users { get; set; }
        public List<int> Groups { get; set; }
        public bool AddOwners { get; set; }
    }
}

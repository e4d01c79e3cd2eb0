/*
 * Request where users are integer ids and groups are people-picker principals, the reverse of
 * AddMembersDTO, with an AddOwners flag.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.DTO.Principal;
using MivaVex.SecurityManager.Base.Notifier.DTO;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO
{
    [TypeScript]
    public class AddToGroupDTO: BaseActionDTO
    {
        public List<int> Users { get; set; }
        public List<PeoplePickerPrincipalDTO> Groups { get; set; }
        public bool AddOwners { get; set; }
    }
}

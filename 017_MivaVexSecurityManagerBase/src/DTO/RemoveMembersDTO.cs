/*
 * Request removing the listed people-picker principals from the groups whose integer ids are
 * listed; inherits BaseActionDTO.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.DTO.Principal;
using MivaVex.SecurityManager.Base.Notifier.DTO;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO
{
    [TypeScript]
    public class RemoveMembersDTO: BaseActionDTO
    {
        public List<PeoplePickerPrincipalDTO> Principals { get; set; }
        public List<int> GroupIds { get; set; }
    }
}

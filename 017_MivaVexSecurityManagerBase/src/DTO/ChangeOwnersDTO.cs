/*
 * Request carrying one group's database id and the people-picker principals to set as its owners;
 * inherits BaseActionDTO.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.DTO.Principal;
using MivaVex.SecurityManager.Base.Notifier.DTO;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO
{
    [TypeScript]
    public class ChangeOwnersDTO: BaseActionDTO
    {
        public int GroupDbId { get; set; }
        public List<PeoplePickerPrincipalDTO> Owners { get; set; }
    }
}
